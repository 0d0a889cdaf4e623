using System;
using System.Runtime.InteropServices;
using Autodesk.ExtractorUtility;

namespace ExtractorToolkitInterop
{
    /// <summary>
    /// A three integers wide native vector implementation to for marshalling interactions with C++
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Int3
    {
        public int v1;
        public int v2;
        public int v3;

        public Int3(int _v1, int _v2, int _v3)
        {
            v1 = _v1;
            v2 = _v2;
            v3 = _v3;
        }
    }



    /// <summary>
    /// A three floats wide native vector implementation to for marshalling interactions with C++
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Float3
    {
        public float x;
        public float y;
        public float z;

        public Float3(float _x, float _y, float _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }

        public void Set(float _x, float _y, float _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }

        /// <summary>
        /// Index 0 gives x, 1 gives y, 2 gives z; any other index throws IndexOutOfRangeException.
        /// </summary>
        public float Get(int index)
        {
            switch (index)
            {
                case 0:
                    return x;
                case 1:
                    return y;
                case 2:
                    return z;
                default:
                    throw new System.IndexOutOfRangeException();
            }
        }
    }


    /// <summary>
    /// A three double wide native vector implementation to for marshalling interactions with C++
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Double3
    {
        public double x;
        public double y;
        public double z;

        public Double3(double _x, double _y, double _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }
    }


    /// <summary>
    /// A class that provides double values UV coordinates.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct UV
    {
        public double u;
        public double v;

        public UV(double _u, double _v)
        {
            u = _u;
            v = _v;
        }
    }

    ///<summary>
    ///A color represented as red, green, blue and alpha components in the
    ///range [0.0, 1.0].
    ///</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Color
    {
        public Color(float _r, float _g, float _b, float _a)
        {
            r = _r;
            g = _g;
            b = _b;
            a = _a;
        }

        /// <summary>
        /// Red.
        /// </summary>
        public float r;
        /// <summary>
        /// Green.
        /// </summary>
        public float g;
        /// <summary>
        /// Blue.
        /// </summary>
        public float b;
        /// <summary>
        /// Alpha.
        /// </summary>
        public float a;
    }

    public class MathUtil
    {
        /// <summary>
        /// U1 marshals the result as a one-byte bool for C++ callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isAlmostEqual(double d1, double d2)
        {
            // Values that are both close to zero are considered equal
            double dsum = Math.Abs(d1) + Math.Abs(d2);
            // When both magnitudes sum below 1e-8 the values count as equal, since a relative test
            // near zero would fail.
            if (dsum < 1e-8)
                return true;

            // Tolerance is relative: for 1000 and 1000.000001 the sum is about 2000, tolerance
            // 2e-5, so they match.
            double test = dsum * 1e-8;

            return Math.Abs(d1 - d2) <= test;
        }
    }
}

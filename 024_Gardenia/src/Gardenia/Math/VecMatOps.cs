/*
 * Scalar helpers for a math library: step and linear-ramp functions, tolerance comparisons, NaN
 * and finiteness tests, and min/max. Several methods only forward to module classes in other
 * namespaces, so their results are defined there. Double LinearStep depends on VecMatOps_SSE.Min
 * and Max in Gardenia.Alx to bound its ratio. The classes hold no state, so methods can be called
 * in any order.
 */
namespace Gardenia.Math
{
    using global::System;
    using global::System.Runtime.InteropServices;

    public unsafe class VecMatOps
    {
        public static float Infinity()
        {
            return Single.PositiveInfinity;
        }

        public static float NaN()
        {
            // The float comes from the bytes of an int constant rather than a float literal;
            // GetBytes and ToSingle use the same machine byte order, so the bit pattern survives
            // the round trip.
            return BitConverter.ToSingle(BitConverter.GetBytes(0x7FC00000), 0);
        }

        public static float Step(float edge, float x)
        {
            // Only x strictly below edge gives 0, so Step(2, 2) returns 1.
            return (x < edge) ? 0.0f : 1.0f;
        }

        public static double Step(double edge, double x)
        {
            return (x < edge) ? 0.0 : 1.0;
        }

        public static float LinearStep(float edge0, float edge1, float x)
        {
            return global::Gardenia.Math.__Gardenia_Math.__Gardenia_MathModuleIncomplete.LinearStep0(edge0, edge1, x);
        }

        public static double LinearStep(double edge0, double edge1, double x)
        {
            // Equal edges return 0.5 instead of dividing by zero. Otherwise t = (x - edge0) /
            // (edge1 - edge0) goes through Max with 0, then Min with 1. For edges 2 and 6 with x =
            // 3, t is 0.25. Reversed edges 6 and 2 give (3 - 6) / (2 - 6) = 0.75.
            return (edge0 == edge1) ? 0.5 : global::Gardenia.Alx.VecMatOps_SSE.Min(global::Gardenia.Alx.VecMatOps_SSE.Max((x - edge0) / (edge1 - edge0), 0.0), 1.0);
        }

        /// <summary>
        /// Marshals the bool return as one byte when the method is called across an unmanaged
        /// boundary.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool FuzzyZero(double x, double eps)
        {
            // Comparing squares tests |x| <= |eps| without Abs, so the sign of eps does not
            // matter: x = -0.1 and eps = 0.2 gives 0.01 <= 0.04, which is true.
            return x * x <= eps * eps;
        }

        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool FuzzyZero(float x, float eps)
        {
            return global::Gardenia.Math.__Gardenia_Math.__Gardenia_MathModuleIncomplete.FuzzyZero0(x, eps);
        }

        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool FuzzyLT(double d1, double d2, double eps)
        {
            // This is strict: d1 = 1, d2 = 1.5, eps = 0.5 gives 1 < 1.0, which is false.
            return d1 < d2 - eps;
        }

        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool FuzzyGT(double d1, double d2, double eps)
        {
            // For d1 = 2, d2 = 1.5, eps = 0.5, the test is 2 > 2.0, which is false.
            return d1 > d2 + eps;
        }

        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool FuzzyGE(double d1, double d2, double eps)
        {
            return global::Gardenia.Math.__Gardenia_Math.__Gardenia_MathModuleIncomplete.FuzzyGE0(d1, d2, eps);
        }

        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool FuzzyLE(double d1, double d2, double eps)
        {
            return global::Gardenia.Math.__Gardenia_Math.__Gardenia_MathModuleIncomplete.FuzzyLE0(d1, d2, eps);
        }
    }
}

namespace Gardenia.Std
{
    using global::System;
    using global::System.Runtime.InteropServices;

    public unsafe class VecMatOps
    {
        /// <summary>
        /// Each overload returns the int from the forwarded call, not a bool.
        /// </summary>
        public static int Isnan(double v)
        {
            return global::Gardenia.Std.__Gardenia_Std.__Gardenia_StdModuleIncomplete._isnan(v);
        }

        public static int Isnan(float v)
        {
            return global::Gardenia.Std.__Gardenia_Std.__Gardenia_StdModuleIncomplete._isnan(v);
        }

        public static int Isfinite(double v)
        {
            return global::Gardenia.Std.__Gardenia_Std.__Gardenia_StdModuleIncomplete._finite(v);
        }

        public static int Isfinite(float v)
        {
            return global::Gardenia.Std.__Gardenia_Std.__Gardenia_StdModuleIncomplete._finite(v);
        }
    }
}

namespace Gardenia.Alx
{
    using global::System;
    using global::System.Runtime.InteropServices;
    using Gardenia.Math;

    public unsafe class VecMatOps_SSE
    {
        public static double Min(double a, double b)
        {
            return global::Gardenia.Alx.__Gardenia_Alx.__Gardenia_AlxModuleIncomplete.Min0(a, b);
        }

        public static float Min(float a, float b)
        {
            return global::Gardenia.Alx.__Gardenia_Alx.__Gardenia_AlxModuleIncomplete.Min0(a, b);
        }

        public static double Max(double a, double b)
        {
            return global::Gardenia.Alx.__Gardenia_Alx.__Gardenia_AlxModuleIncomplete.Max0(a, b);
        }

        public static float Max(float a, float b)
        {
            return global::Gardenia.Alx.__Gardenia_Alx.__Gardenia_AlxModuleIncomplete.Max0(a, b);
        }
    }
}

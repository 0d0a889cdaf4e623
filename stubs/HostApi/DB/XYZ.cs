// Stand-in for the host's API: a point or vector in 3D, with its arithmetic.
using System;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        internal const double Tolerance = 1.0e-9;

        public XYZ() : this(0.0, 0.0, 0.0) { }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static XYZ Zero => new XYZ(0.0, 0.0, 0.0);
        public static XYZ BasisX => new XYZ(1.0, 0.0, 0.0);
        public static XYZ BasisY => new XYZ(0.0, 1.0, 0.0);
        public static XYZ BasisZ => new XYZ(0.0, 0.0, 1.0);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double this[int index] => index == 0 ? X : index == 1 ? Y : index == 2 ? Z : throw new ArgumentOutOfRangeException(nameof(index));

        public XYZ Add(XYZ source) => this + source;
        public XYZ Subtract(XYZ source) => this - source;
        public XYZ Multiply(double value) => this * value;
        public XYZ Divide(double value) => this / value;
        public XYZ Negate() => -this;
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool IsZeroLength() => GetLength() <= Tolerance;
        public bool IsUnitLength() => Math.Abs(GetLength() - 1.0) <= Tolerance;
        public XYZ Normalize() => IsZeroLength() ? Zero : this / GetLength();
        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;
        public XYZ CrossProduct(XYZ source) => new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);
        public double DistanceTo(XYZ source) => (this - source).GetLength();
        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, Tolerance);
        public bool IsAlmostEqualTo(XYZ source, double tolerance) => DistanceTo(source) <= tolerance;

        public double AngleTo(XYZ source)
        {
            var lengths = GetLength() * source.GetLength();
            return lengths <= Tolerance ? 0.0 : Math.Acos(Math.Max(-1.0, Math.Min(1.0, DotProduct(source) / lengths)));
        }

        /// <summary>The angle from this vector to another, counterclockwise about the normal, from 0 to 2 pi (both projected on the normal's plane).</summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            var n = normal.Normalize();
            var a = this - n * DotProduct(n);
            var b = right - n * right.DotProduct(n);
            var angle = Math.Atan2(n.DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public double TripleProduct(XYZ middle, XYZ right) => DotProduct(middle.CrossProduct(right));

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator -(XYZ a) => new XYZ(-a.X, -a.Y, -a.Z);
        public static XYZ operator *(XYZ a, double value) => new XYZ(a.X * value, a.Y * value, a.Z * value);
        public static XYZ operator *(double value, XYZ a) => a * value;
        /// <summary>
        /// This stub divides without checking the value, so a zero divisor gives infinite or NaN
        /// coordinates, unlike Revit, whose XYZ division throws an ArgumentException when the value
        /// is almost zero.
        /// </summary>
        public static XYZ operator /(XYZ a, double value) => new XYZ(a.X / value, a.Y / value, a.Z / value);

        public override string ToString() => FormattableString.Invariant($"({X:0.000000000}, {Y:0.000000000}, {Z:0.000000000})");
        /// <summary>True when every coordinate lies within the host's model extent (a 20-mile cube).</summary>
        public static bool IsWithinLengthLimits(XYZ point) => System.Math.Abs(point.X) < 52800.0 && System.Math.Abs(point.Y) < 52800.0 && System.Math.Abs(point.Z) < 52800.0;
    }
}

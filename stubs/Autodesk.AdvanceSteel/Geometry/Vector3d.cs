// Stand-in for the steel modelling library: a vector, with its arithmetic.
using System;

namespace Autodesk.AdvanceSteel.Geometry
{
    /// <summary>
    /// A mutable three-component vector with arithmetic: Normalize and Negate change this vector
    /// and return it, the operators build new ones, and the parallel and perpendicular tests allow
    /// 1e-9 times the lengths' product once it exceeds one.
    /// </summary>
    [Serializable]
    public class Vector3d
    {
        private const double Tolerance = 1e-9;

        public Vector3d() { }
        public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public Vector3d(Vector3d other) : this(other.x, other.y, other.z) { }

        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }

        public static Vector3d kXAxis => new Vector3d(1, 0, 0);
        public static Vector3d kYAxis => new Vector3d(0, 1, 0);
        public static Vector3d kZAxis => new Vector3d(0, 0, 1);

        public double GetLength() => Math.Sqrt(x * x + y * y + z * z);
        public double DotProduct(Vector3d v) => x * v.x + y * v.y + z * v.z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
        public Vector3d Normalize() { var l = GetLength(); if (l > Tolerance) { x /= l; y /= l; z /= l; } return this; }
        public double GetAngleTo(Vector3d v) { var l = GetLength() * v.GetLength(); return l < Tolerance ? 0.0 : Math.Acos(Math.Max(-1.0, Math.Min(1.0, DotProduct(v) / l))); }
        public bool IsParallelTo(Vector3d v) => CrossProduct(v).GetLength() <= Tolerance * Math.Max(1.0, GetLength() * v.GetLength());
        public bool IsPerpendicularTo(Vector3d v) => Math.Abs(DotProduct(v)) <= Tolerance * Math.Max(1.0, GetLength() * v.GetLength());
        /// <summary>A unit vector perpendicular to this one.</summary>
        public Vector3d GetPerpVector() => (Math.Abs(z) < 0.9 * GetLength() ? CrossProduct(kZAxis) : CrossProduct(kXAxis)).Normalize();
        public Vector3d Negate() { x = -x; y = -y; z = -z; return this; }
        public bool IsEqualTo(Vector3d v, Tol tolerance) => (this - v).GetLength() <= tolerance.EqualVector;

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.x, -a.y, -a.z);
        public static Vector3d operator *(Vector3d a, double s) => new Vector3d(a.x * s, a.y * s, a.z * s);
        public static Vector3d operator *(double s, Vector3d a) => a * s;
        public static Vector3d operator /(Vector3d a, double s) => new Vector3d(a.x / s, a.y / s, a.z / s);

        public override string ToString() => $"({x}, {y}, {z})";
    }
}

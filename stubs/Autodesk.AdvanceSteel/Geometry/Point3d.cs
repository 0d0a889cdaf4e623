// Stand-in for the steel modelling library: a point, with its arithmetic.
using System;

namespace Autodesk.AdvanceSteel.Geometry
{
    [Serializable]
    public class Point3d : IDisposable
    {
        public Point3d() { }
        public Point3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public Point3d(Point3d other) : this(other.x, other.y, other.z) { }

        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }

        public static Point3d kOrigin => new Point3d(0, 0, 0);

        public double DistanceTo(Point3d p) => Subtract(p).GetLength();
        /// <summary>The vector from the given point to this one.</summary>
        public Vector3d Subtract(Point3d p) => new Vector3d(x - p.x, y - p.y, z - p.z);
        public Point3d Add(Vector3d v) { x += v.x; y += v.y; z += v.z; return this; }
        public Point3d Set(double x, double y, double z) { this.x = x; this.y = y; this.z = z; return this; }
        /// <summary>This point moved along the plane's normal onto the plane.</summary>
        public Point3d OrthoProject(Plane plane)
        {
            var n = new Vector3d(plane.Normal).Normalize();
            var d = Subtract(plane.Origin).DotProduct(n);
            return new Point3d(x - n.x * d, y - n.y * d, z - n.z * d);
        }
        /// <summary>The point with its coordinates read as feet and given in millimetres.</summary>
        public Point3d ScaleToMM() => new Point3d(x * 304.8, y * 304.8, z * 304.8);
        public bool IsEqualTo(Point3d p) => IsEqualTo(p, new Tol());
        public bool IsEqualTo(Point3d p, Tol tolerance) => DistanceTo(p) <= tolerance.EqualPoint;
        public void Dispose() { }

        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.x + v.x, p.y + v.y, p.z + v.z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.x - v.x, p.y - v.y, p.z - v.z);
        public static Vector3d operator -(Point3d a, Point3d b) => a.Subtract(b);

        public override string ToString() => $"({x}, {y}, {z})";
    }
}

// Stand-in for the steel modelling library: a plane, its origin and unit normal.
using System;

namespace Autodesk.AdvanceSteel.Geometry
{
    [Serializable]
    public class Plane
    {
        public Plane() : this(Point3d.kOrigin, Vector3d.kZAxis) { }
        public Plane(Point3d origin, Vector3d normal) { Origin = new Point3d(origin); Normal = new Vector3d(normal).Normalize(); }

        public Point3d Origin { get; set; }
        public Vector3d Normal { get; set; }

        /// <summary>The distance of the point from the plane, positive on the side the normal points to.</summary>
        public double GetSignedDistanceTo(Point3d point) => point.Subtract(Origin).DotProduct(Normal);
    }
}

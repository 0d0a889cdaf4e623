// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Geometry.Plane, a plane through a point with a normal.
namespace Autodesk.AdvanceSteel.Geometry
{
    public class Plane
    {
        public Plane() : this(Point3d.kOrigin, Vector3d.kZAxis) { }
        public Plane(Point3d origin, Vector3d normal) { Origin = new Point3d(origin); Normal = new Vector3d(normal).Normalize(); }

        public Point3d Origin { get; set; }
        public Vector3d Normal { get; set; }
    }
}

// Stand-in for the steel modelling library: the box that bounds an object; valid once it holds a point.
using System;

namespace Autodesk.AdvanceSteel.Geometry
{
    [Serializable]
    public class Extents
    {
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }
        public bool IsValid => MinPoint != null;

        public Extents Add(Point3d p)
        {
            MinPoint = MinPoint == null ? new Point3d(p) : new Point3d(Math.Min(MinPoint.x, p.x), Math.Min(MinPoint.y, p.y), Math.Min(MinPoint.z, p.z));
            MaxPoint = MaxPoint == null ? new Point3d(p) : new Point3d(Math.Max(MaxPoint.x, p.x), Math.Max(MaxPoint.y, p.y), Math.Max(MaxPoint.z, p.z));
            return this;
        }
    }
}

// Stand-in for the host's API: a bounded curve between two end points.
namespace Autodesk.Revit.DB
{
    public abstract class Curve : GeometryObject
    {
        protected XYZ m_start;
        protected XYZ m_end;

        public bool IsBound => true;
        public virtual double Length => m_start.DistanceTo(m_end);

        public XYZ GetEndPoint(int index) => index == 0 ? m_start : m_end;

        public abstract Curve CreateTransformed(Transform transform);
    }
}

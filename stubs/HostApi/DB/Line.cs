// Stand-in for the host's API: a straight bounded line.
namespace Autodesk.Revit.DB
{
    public class Line : Curve
    {
        private Line(XYZ start, XYZ end)
        {
            m_start = start;
            m_end = end;
        }

        public XYZ Origin => m_start;
        public XYZ Direction => (m_end - m_start).Normalize();

        /// <summary>The point at a parameter: 0 to 1 when normalized, else the distance from the start.</summary>
        public XYZ Evaluate(double parameter, bool normalized) => m_start + (normalized ? (m_end - m_start) * parameter : Direction * parameter);

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            if (endpoint1.IsAlmostEqualTo(endpoint2))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentsInconsistentException("The points are too close together.");
            }
            return new Line(endpoint1, endpoint2);
        }

        public override Curve CreateTransformed(Transform transform) => new Line(transform.OfPoint(m_start), transform.OfPoint(m_end));
    }
}

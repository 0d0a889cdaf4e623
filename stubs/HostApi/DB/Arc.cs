// Stand-in for the host's API: a bounded circular arc through three points.
namespace Autodesk.Revit.DB
{
    public class Arc : Curve
    {
        private readonly XYZ m_pointOnArc;

        private Arc(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            m_start = end0;
            m_end = end1;
            m_pointOnArc = pointOnArc;
        }

        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc) => new Arc(end0, end1, pointOnArc);

        public override Curve CreateTransformed(Transform transform) =>
            new Arc(transform.OfPoint(m_start), transform.OfPoint(m_end), transform.OfPoint(m_pointOnArc));
    }
}

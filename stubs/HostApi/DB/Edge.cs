// Stand-in for the host's API: an edge of a face, along a curve.
namespace Autodesk.Revit.DB
{
    public class Edge : GeometryObject
    {
        private readonly Curve m_curve;

        /// <summary>Stand-in plumbing: the edge along a curve.</summary>
        public Edge(Curve curve)
        {
            m_curve = curve;
        }

        public Curve AsCurve() => m_curve.Clone();

        /// <summary>The edge's curve; the stand-in's loops already run the way their face winds.</summary>
        public Curve AsCurveFollowingFace(Face face) => m_curve.Clone();
        public double ApproximateLength => m_curve.Length;
    }
}

// Stand-in for the host's API: a dimension of a rebar shape definition that drives one of its parameters.
namespace Autodesk.Revit.DB.Structure
{
    public class RebarShapeListeningDimension
    {
        /// <summary>
        /// Nothing in this stub fills these four arrays, so every end reads 0 or Straight, unlike
        /// Revit, which reports the dimension's real references.
        /// </summary>
        private readonly int[] m_vertices = new int[2];
        private readonly int[] m_edges = new int[2];
        private readonly RebarShapeSegmentEndReferenceType[] m_referenceTypes = new RebarShapeSegmentEndReferenceType[2];
        private readonly int[] m_ends = new int[2];
        private readonly ElementId m_paramId;
        private readonly XYZ m_direction;

        internal RebarShapeListeningDimension(ElementId paramId, XYZ direction)
        {
            m_paramId = paramId;
            m_direction = direction;
        }

        public ElementId GetParamId() => m_paramId;
        public XYZ GetDir() => m_direction;
        public int GetVertexId(int end) => m_vertices[end];
        public int GetEdgeId(int end) => m_edges[end];
        public RebarShapeSegmentEndReferenceType GetEndRefType(int end) => m_referenceTypes[end];
        public int GetEnd(int end) => m_ends[end];
    }
}

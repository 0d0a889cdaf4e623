using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace ReinforcementUtilities
{
    /// <summary>
    /// Describes a dimension on a rebar shape: the parameter, the vertex, edge and reference at
    /// each end, and the direction.
    /// </summary>
    public struct ListeningDimensionInfo
    {
        public ElementId paramId;
        public int vertexIdAtStart;
        public int vertexIdAtEnd;
        public int edgeIdAtStart;
        public int edgeIdAtEnd;
        public XYZ dimDir;
        public RebarShapeSegmentEndReferenceType refTypeAtStart;
        public RebarShapeSegmentEndReferenceType refTypeAtEnd;
        public int refOnEgdeAtStart;
        public int refOnEgdeAtEnd;
    }


    /// <summary>
    /// Tells whether rebar curves come with fillets, with drawn arcs, or as untrimmed segments.
    /// </summary>
    public enum RVTReinforcementFilletingOptions
    {
        IncludeFillets,   // Include fillets like RVT UI command
        IncludeDrawnArcs, // Include Revit drawn arc's fillets
        UntrimmedSegments, // Non-trimmed version to override RVT UI command
        ExplodeDrawnArcs // Drawn arcs exploded into segments
    }
}

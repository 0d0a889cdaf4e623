// Stand-in for the host's API: an arc length dimension's graphics options: its arcs and the two lines at its ends.
namespace Autodesk.Revit.DB
{
    public class ArcLengthDimensionGeometryOptions : DimensionGeometryOptions
    {
        private ArcLengthDimensionGeometryOptions(View view, DimensionType dimensionType) : base(view, dimensionType) { }

        public Arc ExtensionArc { get; private set; }
        public Arc ReferenceArc { get; private set; }
        public Line FirstReference { get; private set; }
        public Line SecondReference { get; private set; }

        public static ArcLengthDimensionGeometryOptions Create(View view, DimensionType dimensionType, Arc extensionArc, Arc referenceArc, Line firstReference, Line secondReference) =>
            new ArcLengthDimensionGeometryOptions(view, dimensionType) { ExtensionArc = extensionArc, ReferenceArc = referenceArc, FirstReference = firstReference, SecondReference = secondReference };
    }
}

// Stand-in for the host's API: an angular dimension's graphics options: its arc and the two lines it measures between.
namespace Autodesk.Revit.DB
{
    public class AngularDimensionGeometryOptions : DimensionGeometryOptions
    {
        private AngularDimensionGeometryOptions(View view, DimensionType dimensionType) : base(view, dimensionType) { }

        public Arc DimensionArc { get; private set; }
        public Line FirstReference { get; private set; }
        public Line SecondReference { get; private set; }

        public static AngularDimensionGeometryOptions Create(View view, DimensionType dimensionType, Arc dimensionArc, Line firstReference, Line secondReference) =>
            new AngularDimensionGeometryOptions(view, dimensionType) { DimensionArc = dimensionArc, FirstReference = firstReference, SecondReference = secondReference };
    }
}

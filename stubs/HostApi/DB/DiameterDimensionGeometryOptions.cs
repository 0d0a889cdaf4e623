// Stand-in for the host's API: a diameter dimension's graphics options: the arc it measures and where it starts.
namespace Autodesk.Revit.DB
{
    public class DiameterDimensionGeometryOptions : DimensionGeometryOptions
    {
        private DiameterDimensionGeometryOptions(View view, DimensionType dimensionType) : base(view, dimensionType) { }

        public Arc DimensionArc { get; private set; }
        public XYZ Origin { get; private set; }

        public static DiameterDimensionGeometryOptions Create(View view, DimensionType dimensionType, Arc dimensionArc, XYZ origin) =>
            new DiameterDimensionGeometryOptions(view, dimensionType) { DimensionArc = dimensionArc, Origin = origin };
    }
}

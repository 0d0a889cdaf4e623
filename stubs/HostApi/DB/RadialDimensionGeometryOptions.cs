// Stand-in for the host's API: a radial dimension's graphics options: the arc it measures and where it starts.
namespace Autodesk.Revit.DB
{
    public class RadialDimensionGeometryOptions : DimensionGeometryOptions
    {
        private RadialDimensionGeometryOptions(View view, DimensionType dimensionType) : base(view, dimensionType) { }

        public Arc DimensionArc { get; private set; }
        public XYZ Origin { get; private set; }

        public static RadialDimensionGeometryOptions Create(View view, DimensionType dimensionType, Arc dimensionArc, XYZ origin) =>
            new RadialDimensionGeometryOptions(view, dimensionType) { DimensionArc = dimensionArc, Origin = origin };
    }
}

// Stand-in for the host's API: a dimension. Its graphics come from the host's drawing engine, which the stand-in has not.
namespace Autodesk.Revit.DB
{
    public class Dimension : Element
    {
        public Dimension(Document document) : base(document) { }

        public static GeometryObject GenerateDimensionGeometry(DimensionGeometryOptions options) =>
            throw new System.NotSupportedException("The host stand-in has no drawing engine to generate dimension graphics.");
    }
}

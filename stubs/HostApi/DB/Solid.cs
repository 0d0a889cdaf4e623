// Stand-in for the host's API: a solid of an element's geometry.
namespace Autodesk.Revit.DB
{
    public class Solid : GeometryObject
    {
        public FaceArray Faces { get; } = new FaceArray();
        public EdgeArray Edges { get; } = new EdgeArray();
        public double Volume { get; set; }
    }
}

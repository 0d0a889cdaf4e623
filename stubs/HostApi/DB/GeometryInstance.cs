// Stand-in for the host's API: GeometryInstance, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class GeometryInstance : GeometryObject
    {
        /// <summary>Stand-in plumbing: the instance's symbol geometry and where it stands.</summary>
        public GeometryInstance(GeometryElement symbolGeometry, Transform transform)
        {
            SymbolGeometry = symbolGeometry;
            Transform = transform;
        }

        public GeometryElement SymbolGeometry { get; }
        public Transform Transform { get; }
        public GeometryElement GetSymbolGeometry() => SymbolGeometry;

        public global::Autodesk.Revit.DB.GeometryElement GetInstanceGeometry() { return default; }
    }
}

// Stand-in for the host's API: a piece of geometry (curves, and the graphics that the host generates).
namespace Autodesk.Revit.DB
{
    public abstract class GeometryObject : System.IDisposable
    {
        public void Dispose() { }
    }
}

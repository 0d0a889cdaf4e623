// Stand-in for the host's API: a 3D view of the model.
namespace Autodesk.Revit.DB
{
    public class View3D : View
    {
        public View3D(Document document) : base(document)
        {
            ViewType = ViewType.ThreeD;
        }
    }
}

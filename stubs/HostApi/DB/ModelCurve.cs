// Stand-in for the host's API: a curve drawn in the model on a sketch plane.
namespace Autodesk.Revit.DB
{
    public class ModelCurve : Element
    {
        public ModelCurve(Document document) : base(document) { }
    }
}

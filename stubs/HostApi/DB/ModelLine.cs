// Stand-in for the host's API: a straight model curve.
namespace Autodesk.Revit.DB
{
    public class ModelLine : ModelCurve
    {
        public ModelLine(Document document) : base(document) { }
    }
}

// Stand-in for the host's API: a placed imported or linked CAD file.
namespace Autodesk.Revit.DB
{
    public class ImportInstance : Element
    {
        public ImportInstance(Document document) : base(document) { }
    }
}

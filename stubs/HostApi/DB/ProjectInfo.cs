// Stand-in for the host's API: the project information element of a document.
namespace Autodesk.Revit.DB
{
    public class ProjectInfo : Element
    {
        public ProjectInfo(Document document) : base(document) { }
    }
}

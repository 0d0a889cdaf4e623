// Stand-in for the host's API: a revision cloud drawn in a view (its parameter OwnerViewId), marking a change of one revision (RevisionId).
namespace Autodesk.Revit.DB
{
    public class RevisionCloud : Element
    {
        public RevisionCloud(Document document) : base(document)
        {
        }

        public ElementId RevisionId => LookupParameter(nameof(RevisionId))?.AsElementId() ?? ElementId.InvalidElementId;
        public ElementId OwnerViewId => LookupParameter(nameof(OwnerViewId))?.AsElementId() ?? ElementId.InvalidElementId;
    }
}

// Stand-in for the host's API: raised after a family loaded into a document; a reload names the family it replaced.
namespace Autodesk.Revit.DB.Events
{
    public class FamilyLoadedIntoDocumentEventArgs : RevitAPIPostDocEventArgs
    {
        public FamilyLoadedIntoDocumentEventArgs(Document document, string familyName, ElementId originalFamilyId, ElementId newFamilyId) : base(document)
        {
            FamilyName = familyName;
            OriginalFamilyId = originalFamilyId;
            NewFamilyId = newFamilyId;
        }

        public string FamilyName { get; }
        public ElementId OriginalFamilyId { get; }
        public ElementId NewFamilyId { get; }
    }
}

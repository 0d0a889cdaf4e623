// Stand-in for the host's API: raised before a family loads into a document (a reload of a family the document has included).
namespace Autodesk.Revit.DB.Events
{
    public class FamilyLoadingIntoDocumentEventArgs : RevitAPIPreDocEventArgs
    {
        public FamilyLoadingIntoDocumentEventArgs(Document document, string familyName) : base(document)
        {
            FamilyName = familyName;
        }

        public string FamilyName { get; }
    }
}

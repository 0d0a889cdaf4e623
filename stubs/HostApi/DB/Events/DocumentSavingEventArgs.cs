// Stand-in for the host's API: raised before a document is saved.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentSavingEventArgs : RevitAPIEventArgs
    {
        public DocumentSavingEventArgs(Document document) { Document = document; }

        public Document Document { get; }
    }
}

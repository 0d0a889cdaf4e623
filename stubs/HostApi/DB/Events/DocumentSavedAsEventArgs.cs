// Stand-in for the host's API: raised after a document is saved under a new name.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentSavedAsEventArgs : RevitAPIEventArgs
    {
        public DocumentSavedAsEventArgs(Document document) { Document = document; }

        public Document Document { get; }
    }
}

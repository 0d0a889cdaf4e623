// Stand-in for the host's API: raised after a document is saved.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentSavedEventArgs : RevitAPIEventArgs
    {
        public DocumentSavedEventArgs(Document document) { Document = document; }

        public Document Document { get; }
    }
}

// Stand-in for the host's API: raised before a document is closed.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentClosingEventArgs : RevitAPIEventArgs
    {
        public DocumentClosingEventArgs(Document document) { Document = document; }

        public Document Document { get; }
    }
}

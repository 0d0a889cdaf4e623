// Stand-in for the host's API: raised before a document is closed.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentClosingEventArgs : RevitAPIPreDocEventArgs
    {
        public DocumentClosingEventArgs(Document document) : base(document) { Document = document; }

        public Document Document { get; }
    }
}

// Stand-in for the host's API: raised before a document is closed.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentClosingEventArgs : RevitAPIPreDocEventArgs
    {
        public DocumentClosingEventArgs(Document document) : base(document) { Document = document; }

        public Document Document { get; }
        /// <summary>The closing document's id, which DocumentClosed reports again.</summary>
        public int DocumentId => Document?.GetHashCode() ?? 0;
    }
}

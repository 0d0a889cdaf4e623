// Stand-in for the host's API: raised after a document is opened.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentOpenedEventArgs : RevitAPIPostDocEventArgs
    {
        public DocumentOpenedEventArgs(Document document) : base(document) { Document = document; }

        public Document Document { get; }
        public RevitAPIEventStatus Status { get; set; } = RevitAPIEventStatus.Succeeded;
    }
}

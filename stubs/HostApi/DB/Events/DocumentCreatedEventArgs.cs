// Stand-in for the host's API: raised after a new document is created.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentCreatedEventArgs : RevitAPIPostDocEventArgs
    {
        public DocumentCreatedEventArgs(Document document) : base(document) { }

        public RevitAPIEventStatus Status { get; set; } = RevitAPIEventStatus.Succeeded;
    }
}

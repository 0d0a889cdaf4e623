// Stand-in for the host's API: raised after a document is saved under a new name.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentSavedAsEventArgs : RevitAPIPostDocEventArgs
    {
        public DocumentSavedAsEventArgs(Document document) : base(document) { Document = document; }

        public Document Document { get; }

        public bool IsSavingAsCentralFile { get; set; }

        public RevitAPIEventStatus Status { get; set; } = RevitAPIEventStatus.Succeeded;
    }
}

// Stand-in for the host's API: progress of reloading the latest changes from central (and merging them).
namespace Autodesk.Revit.DB.Events
{
    public class DocumentReloadLatestProgressChangedEventArgs : WorksharedOperationProgressChangedEventArgs
    {
        public DocumentReloadLatestProgressChangedEventArgs(string location, RevitAPIEventStatus status, bool isMerging)
            : base(location, status)
        {
            IsMerging = isMerging;
        }

        public DocumentReloadLatestProgressChangedEventArgs(DocumentReloadLatestProgressChangedEventArgs other)
            : this(other.Location, other.Status, other.IsMerging)
        {
        }

        public bool IsMerging { get; }
    }
}

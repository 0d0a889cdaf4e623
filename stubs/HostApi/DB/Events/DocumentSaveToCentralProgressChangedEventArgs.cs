// Stand-in for the host's API: progress of saving the local changes to central.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentSaveToCentralProgressChangedEventArgs : WorksharedOperationProgressChangedEventArgs
    {
        public DocumentSaveToCentralProgressChangedEventArgs(string location, RevitAPIEventStatus status)
            : base(location, status)
        {
        }

        public DocumentSaveToCentralProgressChangedEventArgs(DocumentSaveToCentralProgressChangedEventArgs other)
            : this(other.Location, other.Status)
        {
        }
    }
}

// Stand-in for the host's API: progress of the local saves around a synchronization with central.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentSaveToLocalProgressChangedEventArgs : WorksharedOperationProgressChangedEventArgs
    {
        public DocumentSaveToLocalProgressChangedEventArgs(string location, RevitAPIEventStatus status, bool beforeSaveToCentral, bool saveToLocalFinished)
            : base(location, status)
        {
            BeforeSaveToCentral = beforeSaveToCentral;
            SaveToLocalFinished = saveToLocalFinished;
        }

        public DocumentSaveToLocalProgressChangedEventArgs(DocumentSaveToLocalProgressChangedEventArgs other)
            : this(other.Location, other.Status, other.BeforeSaveToCentral, other.SaveToLocalFinished)
        {
        }

        public bool BeforeSaveToCentral { get; }
        public bool SaveToLocalFinished { get; }
    }
}

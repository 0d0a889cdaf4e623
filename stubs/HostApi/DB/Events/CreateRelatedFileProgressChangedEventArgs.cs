// Stand-in for the host's API: progress of creating a related file (a local model) from a cloud model: its download.
namespace Autodesk.Revit.DB.Events
{
    public class CreateRelatedFileProgressChangedEventArgs : WorksharedOperationProgressChangedEventArgs
    {
        public CreateRelatedFileProgressChangedEventArgs(string location, RevitAPIEventStatus status, bool creatingCloudSharedLocal,
            bool fullDownload, double speed, double finishedSize, double totalSize)
            : base(location, status)
        {
            CreatingCloudSharedLocal = creatingCloudSharedLocal;
            FullDownload = fullDownload;
            Speed = speed;
            FinishedSize = finishedSize;
            TotalSize = totalSize;
        }

        public bool CreatingCloudSharedLocal { get; }
        public bool FullDownload { get; }
        public double Speed { get; }
        public double FinishedSize { get; }
        public double TotalSize { get; }
    }
}

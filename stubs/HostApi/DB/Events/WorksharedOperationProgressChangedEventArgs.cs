// Stand-in for the host's API: a progress report of a worksharing operation (synchronizing, reloading, creating a local model).
namespace Autodesk.Revit.DB.Events
{
    public class WorksharedOperationProgressChangedEventArgs : RevitAPIEventArgs
    {
        public WorksharedOperationProgressChangedEventArgs(string location, RevitAPIEventStatus status)
        {
            Location = location;
            Status = status;
        }

        public string Location { get; }
        public RevitAPIEventStatus Status { get; }
    }
}

// Stand-in for the host's API: raised around a synchronization of a workshared document with its central model.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentSynchronizedWithCentralEventArgs : RevitAPIEventArgs
    {
        public Document Document { get; set; }
        public RevitAPIEventStatus Status { get; set; }
    }
}

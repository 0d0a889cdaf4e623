// Stand-in for the host's API: raised around a synchronization of a workshared document with its central model.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentSynchronizingWithCentralEventArgs : System.EventArgs
    {
        public Document Document { get; set; }
        public SynchronizeWithCentralOptions Options { get; set; }
    }
}

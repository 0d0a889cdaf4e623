// Stand-in for the host's API: raised around a synchronization (cancellable before it) of a workshared document with its central model.
namespace Autodesk.Revit.DB.Events
{
    public class DocumentSynchronizingWithCentralEventArgs : RevitAPIEventArgs
    {
        /// <summary>An add-in may cancel the synchronization.</summary>
        public DocumentSynchronizingWithCentralEventArgs() { Cancellable = true; }

        public Document Document { get; set; }
        public SynchronizeWithCentralOptions Options { get; set; }
    }
}

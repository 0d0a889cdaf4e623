/*
 * Callback contract that receives an updated sync queue from the C4R model client.
 */
using Autodesk.C4R.Model.Client.DataContracts.SyncQueue;

namespace Autodesk.Revit.CloudWorksharing.UI.SyncQueue
{
    public interface ISyncQueueUpdatedHandler
    {
        void HandleSyncQueueUpdated(Autodesk.C4R.Model.Client.DataContracts.SyncQueue.SyncQueue queue);
    }
}

// Stand-in for the cloud model service client: a model's sync queue, as the service answered.
namespace Autodesk.C4R.Model.Client.DataContracts.SyncQueue
{
    public class GetSyncQueueResponse : ModelResponse
    {
        public SyncQueue SyncQueue { get; set; }
    }
}

// Stand-in for the cloud model service client: which model's sync queue to get.
namespace Autodesk.C4R.Model.Client.DataContracts.SyncQueue
{
    public class GetSyncQueueRequest
    {
        public string ProjectId { get; set; }
        public string ModelUrn { get; set; }
    }
}

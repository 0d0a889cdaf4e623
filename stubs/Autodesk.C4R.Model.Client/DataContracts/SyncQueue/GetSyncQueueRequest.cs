// Stand-in for the cloud model service client: which model's sync queue to get.
namespace Autodesk.C4R.Model.Client.DataContracts.SyncQueue
{
    public class GetSyncQueueRequest : Autodesk.Http.IRestRequest
    {
        public System.Collections.Generic.IDictionary<string, string> Headers { get; } = new System.Collections.Generic.Dictionary<string, string>();
        public System.Collections.Generic.IDictionary<string, object> Properties { get; } = new System.Collections.Generic.Dictionary<string, object>();
        public string ProjectId { get; set; }
        public string ModelUrn { get; set; }
    }
}

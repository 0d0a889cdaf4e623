// Stand-in for the cloud model versioning service's REST client library: how a publish job stands.
namespace Autodesk.C4R.Versioning.Client.Entities
{
    public class GetJobStatusResponse
    {
        public string JobId { get; set; }
        public ModelVersionPublishStatus Status { get; set; }
    }
}

// Stand-in for the cloud model versioning service's REST client library: a publish job as the service answers a publish request.
namespace Autodesk.C4R.Versioning.Client
{
    public class PublishJob
    {
        public Entities.ModelVersionPublishStatus Status { get; set; }
    }
}

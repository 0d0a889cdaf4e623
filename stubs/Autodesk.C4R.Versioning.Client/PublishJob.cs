// Stand-in for the cloud model versioning service's REST client library: the publish job the service accepted, and its status.
namespace Autodesk.C4R.Versioning.Client
{
    public class PublishJob
    {
        public PublishJobStatus Status { get; set; }
    }
}

// Stand-in for the cloud model versioning service's REST client library: the status of a publish job.
namespace Autodesk.C4R.Versioning.Client
{
    public enum PublishJobStatus
    {
        Queued,
        Processing,
        Complete,
        Failed,
    }
}

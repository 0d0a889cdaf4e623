// Stand-in for the cloud model versioning service's REST client library: how the publishing of a model version stands.
namespace Autodesk.C4R.Versioning.Client.Entities
{
    public enum ModelVersionPublishStatus
    {
        Queued,
        Processing,
        Completed,
        Failed,
    }
}

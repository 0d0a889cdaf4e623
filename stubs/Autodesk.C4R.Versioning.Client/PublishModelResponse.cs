// Stand-in for the cloud model versioning service's REST client library: the answer to a publish request (no body when it was refused).
namespace Autodesk.C4R.Versioning.Client
{
    public class PublishModelResponse : Autodesk.Http.RestResponse
    {
        public PublishJob Body { get; set; }
    }
}

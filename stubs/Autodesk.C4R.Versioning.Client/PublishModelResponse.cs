// Stand-in for the cloud model versioning service's REST client library: the answer to a publish request, its JSON body read into Body.
namespace Autodesk.C4R.Versioning.Client
{
    public class PublishModelResponse : Autodesk.Http.RestResponse, Autodesk.Http.Fluent.IJsonResponse
    {
        public PublishJob Body { get; set; }
    }
}

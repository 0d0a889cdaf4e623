// Stand-in for the cloud gateway's REST client library: a resource named by its id and type.
namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class Resource
    {
        public string Id { get; set; }
        public string Type { get; set; }
    }
}

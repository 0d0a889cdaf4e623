// Stand-in for the cloud gateway's REST client library: the answer of a permission check for one resource.
namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class PermissionResult
    {
        public string Id { get; set; }
        public bool HasPermission { get; set; }
    }
}

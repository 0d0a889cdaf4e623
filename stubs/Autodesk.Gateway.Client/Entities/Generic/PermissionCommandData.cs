// Stand-in for the cloud gateway's REST client library: the actions a permission check asks about.
namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class PermissionCommandData
    {
        public string[] RequiredActions { get; set; }
    }
}

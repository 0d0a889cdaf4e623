// Stand-in for the cloud gateway's REST client library: the command extension of a permission check.
namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class CheckPermissionExtension
    {
        public PermissionCommandData ActionData { get; set; }
    }
}

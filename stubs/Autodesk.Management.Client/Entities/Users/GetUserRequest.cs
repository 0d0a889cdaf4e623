// Stand-in for the cloud management service's REST client library: asks for a user's entitlements.
namespace Autodesk.Management.Client.Entities.Users
{
    public class GetUserRequest : ManagementRequest
    {
        public string Id { get; set; }
    }
}

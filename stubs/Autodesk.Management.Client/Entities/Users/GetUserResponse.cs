// Stand-in for the cloud management service's REST client library: a user's entitlements.
using Autodesk.Http;

namespace Autodesk.Management.Client.Entities.Users
{
    public class GetUserResponse : RestResponse
    {
        public bool IsAuthorized { get; set; }
        public bool IsAuthorizedWithSingleUserCloudModels { get; set; }
    }
}

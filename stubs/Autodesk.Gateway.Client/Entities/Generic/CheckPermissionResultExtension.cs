// Stand-in for the cloud gateway's REST client library: the extension of an answered permission check.

namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class CheckPermissionResultExtension
    {
        public CheckPermissionResultData Data { get; set; }
    }
}

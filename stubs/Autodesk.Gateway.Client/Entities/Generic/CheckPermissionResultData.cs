// Stand-in for the cloud gateway's REST client library: the data of an answered permission check: one result a resource.

namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class CheckPermissionResultData
    {
        public PermissionResult[] Permissions { get; set; }
    }
}

// Stand-in for the cloud gateway's REST client library: the answered permission check: its extension, whose data holds one result a resource.
namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class CheckPermissionResult
    {
        public CheckPermissionResultExtension Extension { get; set; }
    }
}

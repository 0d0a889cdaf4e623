// Stand-in for the cloud gateway's REST client library: the body of a permission check (the actions, on which resources).
namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class CheckPermissionAttributes
    {
        public CheckPermissionExtension Extension { get; set; }
        public Resource[] Resources { get; set; }
    }
}

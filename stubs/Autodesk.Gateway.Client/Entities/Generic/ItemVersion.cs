// Stand-in for the cloud gateway's REST client library: one version of an item (its URN and file name).
namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class ItemVersion
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}

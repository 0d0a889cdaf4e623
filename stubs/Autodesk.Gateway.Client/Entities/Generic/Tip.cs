// Stand-in for the cloud gateway's REST client library: an item's latest version.
namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class Tip
    {
        public ItemVersion Version { get; set; }
    }
}

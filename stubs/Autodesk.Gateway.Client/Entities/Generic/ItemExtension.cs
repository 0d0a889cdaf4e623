// Stand-in for the cloud gateway's REST client library: the extension type that says what kind of file an item is.
namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class ItemExtension
    {
        public string Type { get; set; }
    }
}

// Stand-in for the cloud gateway's REST client library: a file (item) of a folder, with its latest (tip) version.
using Autodesk.Extensions;
using Newtonsoft.Json;

namespace Autodesk.Gateway.Client.Entities.Generic
{
    [JsonConverter(typeof(ItemConverter))]
    public class Item
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public Tip Tip { get; set; } = new Tip();
        public ItemExtension Extension { get; set; } = new ItemExtension();
        /// <summary>The folder path of the item in its project, when it was asked for.</summary>
        public Maybe<string> PathInProject { get; set; }
    }
}

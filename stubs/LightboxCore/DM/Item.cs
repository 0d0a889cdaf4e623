// Stand-in for the viewer core library: the data-management service's reply for an item (a file of a project).
namespace LightboxCore.DM
{
    public class Item
    {
        public ItemData Data { get; set; }
    }

    public class ItemData
    {
        public string Id { get; set; }
        public ItemAttributes Attributes { get; set; }
    }

    public class ItemAttributes
    {
        public string DisplayName { get; set; }
        public string PathInProject { get; set; }
    }
}

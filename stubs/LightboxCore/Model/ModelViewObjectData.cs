// Stand-in for the viewer core library: an object of a model view's hierarchy: its id in the viewer's data, its outside
// id and its name.
namespace LightboxCore.Model
{
    public class ModelViewObjectData
    {
        public ulong LmvId { get; set; }
        public string ExternalId { get; set; }
        public string Name { get; set; }
    }
}

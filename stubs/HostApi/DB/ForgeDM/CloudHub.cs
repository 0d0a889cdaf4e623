// Stand-in for the host's API: a cloud account (hub) as the host's cloud browser lists it.
namespace Autodesk.Revit.DB.ForgeDM
{
    public class CloudHub
    {
        public CloudHub(string id, string name, string region) { Id = id; Name = name; Region = region; }

        public string Id { get; }
        public string Name { get; }
        public string Region { get; }
    }
}

// Stand-in for the maker's plant cloud client libraries: a hub that the signed-in user can reach, and its region.
namespace Autodesk.Plant.Projects.Client.Models
{
    public class A360Hub
    {
        public string A360HubId { get; set; }

        public string Name { get; set; }

        public string Edition { get; set; }

        public string Region { get; set; }
    }
}

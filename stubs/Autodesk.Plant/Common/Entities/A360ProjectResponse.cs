// Stand-in for the maker's plant cloud client libraries: a project of a hub, as a hub projects job hands it back.
namespace Autodesk.Plant.Common.Entities
{
    public class A360ProjectResponse
    {
        public string A360ProjectId { get; set; }

        public string Name { get; set; }

        public string ProjectRootFolderUrn { get; set; }
    }
}

// Stand-in for the plant cloud data library: what a check-out of project items asks for (the project, its part and folder).
namespace Autodesk.ProcessPower.P360.Data
{
    public class SyncMetadata
    {
        public string ProjectId { get; set; }

        public string ProjectPartType { get; set; }

        public string ProjectFolderId { get; set; }
    }
}

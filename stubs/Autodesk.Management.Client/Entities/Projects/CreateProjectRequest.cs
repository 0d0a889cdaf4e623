// Stand-in for the cloud management service's REST client library: asks to add a project (or find the one already added for the same external project).
namespace Autodesk.Management.Client.Entities.Projects
{
    public class CreateProjectRequest : ManagementRequest
    {
        public Project Project { get; set; }
    }
}

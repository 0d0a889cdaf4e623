// Stand-in for the cloud management service's REST client library: one project.
using Autodesk.Http;

namespace Autodesk.Management.Client.Entities.Projects
{
    public class GetProjectResponse : RestResponse
    {
        public Project Project { get; set; }
    }
}

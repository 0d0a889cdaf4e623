// Stand-in for the cloud management service's REST client library: the project added.
using Autodesk.Http;

namespace Autodesk.Management.Client.Entities.Projects
{
    public class CreateProjectResponse : RestResponse
    {
        public Project Project { get; set; }
    }
}

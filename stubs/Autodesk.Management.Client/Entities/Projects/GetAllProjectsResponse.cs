// Stand-in for the cloud management service's REST client library: the user's projects.
using System.Collections.Generic;
using Autodesk.Http;

namespace Autodesk.Management.Client.Entities.Projects
{
    public class GetAllProjectsResponse : RestResponse
    {
        public IEnumerable<Project> Projects { get; set; } = new List<Project>();
    }
}

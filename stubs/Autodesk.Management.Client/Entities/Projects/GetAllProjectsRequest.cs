// Stand-in for the cloud management service's REST client library: asks for the user's projects, of the versions given.
using System.Collections.Generic;

namespace Autodesk.Management.Client.Entities.Projects
{
    public class GetAllProjectsRequest : ManagementRequest
    {
        public ISet<ProjectVersion> VersionFilter { get; set; }
    }
}

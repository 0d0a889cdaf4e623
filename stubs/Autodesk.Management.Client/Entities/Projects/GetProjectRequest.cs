// Stand-in for the cloud management service's REST client library: asks for one project.
using System;

namespace Autodesk.Management.Client.Entities.Projects
{
    public class GetProjectRequest : ManagementRequest
    {
        public Guid Id { get; set; }
    }
}

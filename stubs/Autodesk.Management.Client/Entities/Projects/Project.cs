// Stand-in for the cloud management service's REST client library: a cloud-model project.
using System;
using System.Collections.Generic;

namespace Autodesk.Management.Client.Entities.Projects
{
    public class Project
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public ProjectVersion Version { get; set; }
        public IList<ExternalService> ExternalServices { get; set; }
    }
}

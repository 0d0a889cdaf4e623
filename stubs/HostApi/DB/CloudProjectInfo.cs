// Stand-in for the host's API: a cloud project as the host and the cloud external server exchange it.
using System;

namespace Autodesk.Revit.DB
{
    public class CloudProjectInfo
    {
        public string HubId { get; set; }
        public string Region { get; set; }
        public string ProjectId { get; set; }
        public string ProjectName { get; set; }
        public Guid ProjectGuid { get; set; }
        public int ProjectVersion { get; set; }
    }
}

// Stand-in for the viewer core library: the data-management service's replies for one project and for a list of them.
using System.Collections.Generic;

namespace LightboxCore.DM
{
    public class Project
    {
        public ProjectData Data { get; set; }
    }

    public class Projects
    {
        public List<ProjectData> Data { get; set; }
    }

    public class ProjectData
    {
        public string Id { get; set; }
        public ProjectAttributes Attributes { get; set; }
    }

    public class ProjectAttributes
    {
        public string Name { get; set; }
        public ProjectExtension Extension { get; set; }
    }

    public class ProjectExtension
    {
        public ProjectExtensionData Data { get; set; }
    }

    public class ProjectExtensionData
    {
        public string projectType { get; set; }
    }
}

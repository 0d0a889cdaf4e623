// Stand-in for the host's API: the path of a cloud model: its region, project and model (names and GUIDs), and the version asked for.
using System;

namespace Autodesk.Revit.DB
{
    public class CloudPath : ModelPath
    {
        public CloudPath(string region, Guid projectGuid, string projectName, Guid modelGuid, string modelName)
            : base($"Autodesk Docs://{projectName}/{modelName}", false, true, projectGuid, modelGuid, region)
        {
        }

        public CloudPath(string region, Guid projectGuid, Guid modelGuid)
            : base($"Autodesk Docs://{projectGuid}/{modelGuid}", false, true, projectGuid, modelGuid, region)
        {
        }

        public string VersionUrn { get; private set; } = string.Empty;

        public void SetVersionUrn(string versionUrn) => VersionUrn = versionUrn ?? string.Empty;
    }
}

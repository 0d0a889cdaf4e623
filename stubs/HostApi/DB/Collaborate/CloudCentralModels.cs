// Stand-in for the host's API: the cloud's central models as the host's cloud cache sees them: each model's latest
// central version and episode, and where the host keeps the local copies of linked cloud models.
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.Revit.DB.Collaborate
{
    public static class CloudCentralModels
    {
        /// <summary>Stand-in plumbing: the folder of the local copies (under the system's temporary folder unless set).</summary>
        public static string CacheFolder { get; set; } = Path.Combine(Path.GetTempPath(), "HostCloudCache");

        /// <summary>Stand-in plumbing: each cloud model's latest central version and episode, by model GUID (a test publishes them).</summary>
        public static IDictionary<Guid, (int Version, Guid Episode)> Latest { get; } = new Dictionary<Guid, (int, Guid)>();
    }
}

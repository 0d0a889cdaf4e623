// Stand-in for the cloud model service client: one page (or all pages, merged) of a model's permission updates.
using System.Collections.Generic;

namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class GetAllPermissionsResponse : ModelResponse
    {
        public Ownership Ownership { get; set; } = new Ownership();
        public List<EditingRequest> EditingRequests { get; set; } = new List<EditingRequest>();
        public List<User> Users { get; set; } = new List<User>();
        public int LatestVersionForAeSnapshots { get; set; }
        /// <summary>The active-element snapshot files of this page, to be downloaded.</summary>
        public List<DownloadableResourceInfo> ActiveElementSnapshotInfos { get; set; }
        /// <summary>The next page, or null on the last.</summary>
        public string ContinuationToken { get; set; }
    }
}

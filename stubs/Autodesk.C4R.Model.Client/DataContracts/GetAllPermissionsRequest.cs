// Stand-in for the cloud model service client: asks for every permission update of a model since a local version.
using System;

namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class GetAllPermissionsRequest : ModelRequest
    {
        public int BaseModelVersionForAeSnapshots { get; set; }
        public bool RetryOnContention { get; set; }
        public Guid ClientModelGuid { get; set; }
        public int LocalModelVersion { get; set; }
        public Guid LatestEpisodeGuid { get; set; }
        public string LocalMachineName { get; set; }
        /// <summary>The page to read; null for the first.</summary>
        public string ContinuationToken { get; set; }
    }
}

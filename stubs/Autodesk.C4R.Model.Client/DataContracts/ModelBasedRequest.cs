// Stand-in for the cloud model service client: a request about one cloud model from a local copy of it.
using System;

namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class ModelBasedRequest : ModelRequest
    {
        public Guid ClientModelGuid { get; set; }
        public string LocalMachineName { get; set; }
        public int LocalModelVersion { get; set; }
        public Guid LatestEpisodeGuid { get; set; }
    }
}

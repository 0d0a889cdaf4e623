// Stand-in for the cloud model service client: a stored resource file and the episode that wrote it.
using System;

namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class ResourceInfo
    {
        public string ResourceFileName { get; set; }
        public Guid LatestEpisodeGuid { get; set; }
    }
}

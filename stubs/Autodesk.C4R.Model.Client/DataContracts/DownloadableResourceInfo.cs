// Stand-in for the cloud model service client: a stored resource file and the signed address to download it from.
using System;

namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class DownloadableResourceInfo
    {
        public ResourceInfo ResourceInfo { get; set; }
        public Uri SignedUri { get; set; }
    }
}

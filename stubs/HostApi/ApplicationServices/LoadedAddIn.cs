// Stand-in for the host's API: what the host keeps of one add-in it loaded (its manifest entry, vendor and load time).
using System;

namespace Autodesk.Revit.ApplicationServices
{
    public class LoadedAddIn
    {
        public LoadedAddIn(Guid addInId, string name, string vendor, string manifestFile, int loadTime)
        {
            AddInId = addInId;
            Name = name;
            Vendor = vendor;
            ManifestFile = manifestFile;
            LoadTime = loadTime;
        }

        public Guid AddInId { get; }
        public string Name { get; }
        public string Vendor { get; }
        /// <summary>The .addin file that named it.</summary>
        public string ManifestFile { get; }
        /// <summary>How long the host took to load and start it, in milliseconds.</summary>
        public int LoadTime { get; }
    }
}

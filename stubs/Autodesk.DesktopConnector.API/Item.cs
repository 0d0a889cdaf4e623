// Stand-in for the desktop connector client library (Autodesk.DesktopConnector.API): a file or folder of a connector drive.
using System;

namespace Autodesk.DesktopConnector.API
{
    public class Item
    {
        public ItemId Id { get; set; }
        public string Name { get; set; }
        /// <summary>The path under the drive's root, parts split by a backslash.</summary>
        public string RelativePath { get; set; }
        /// <summary>The item's path on this machine.</summary>
        public string WorkspacePath { get; set; }
        public bool IsFolder { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }
}

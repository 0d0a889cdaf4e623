// Stand-in for the outside exporter library: finds the installed versions of the visualisation program. The real one reads the
// installer's registry entries; here the setting DATASMITH_VIEWER_ROOT names a folder with one subfolder per version holding the
// program's executable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DatasmithRevitExporter
{
    public static class TMLocator
    {
        public const string RootSetting = "DATASMITH_VIEWER_ROOT";

        /// <summary>Installed versions, newest first; empty when nothing is installed.</summary>
        public static List<TMVersion> GetAvailableVersions()
        {
            string root = Environment.GetEnvironmentVariable(RootSetting);
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
            {
                return new List<TMVersion>();
            }
            return Directory.GetDirectories(root)
                .Select(folder => new { folder, exe = Directory.GetFiles(folder, "*.exe").FirstOrDefault() })
                .Where(found => found.exe != null)
                .Select(found => new TMVersion(Path.GetFileName(found.folder), found.exe))
                .OrderByDescending(version => version.Version, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }
    }
}

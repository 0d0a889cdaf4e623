// Stand-in for the host's API: the host's recent files (most recent first, pinned files first) and sample files.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    public static class RecentFileProvider
    {
        /// <summary>Stand-in plumbing: the files the host opened or saved, most recent first, and its sample files.</summary>
        public static List<RevitFileInfo> RecentFiles { get; } = new List<RevitFileInfo>();
        public static List<RevitFileInfo> SampleFiles { get; } = new List<RevitFileInfo>();

        /// <summary>Stand-in plumbing: the user turned the recent-files page off.</summary>
        public static bool RecentFilePageDisabled { get; set; }

        public static bool IsRecentFilePageDisabled() => RecentFilePageDisabled;

        public static IList<RevitFileInfo> GetAllRecentFiles(bool pinnedFirst) =>
            (pinnedFirst ? RecentFiles.OrderByDescending(f => f.IsPinned) : RecentFiles.AsEnumerable()).ToList();

        public static IList<RevitFileInfo> GetAllSampleFiles() => SampleFiles.ToList();

        public static IList<RevitFileInfo> GetAllRecentAndSampleFiles(bool pinnedFirst, bool withSamples) =>
            GetAllRecentFiles(pinnedFirst).Concat(withSamples ? SampleFiles : Enumerable.Empty<RevitFileInfo>()).ToList();

        /// <summary>Pins the recent file of that path, or unpins it.</summary>
        public static void TogglePin(string path)
        {
            foreach (var file in RecentFiles.Where(f => f.Path == path))
            {
                file.IsPinned = !file.IsPinned;
            }
        }

        /// <summary>Where the host saves local copies and new models: its ini's project folder, else the documents folder.</summary>
        public static string GetDefaultLocalSavingFolder()
        {
            var folder = Autodesk.Revit.ApplicationServices.Application.ReadRevitIniString("Directories", "ProjectPath");
            return string.IsNullOrEmpty(folder) ? System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) : folder;
        }
    }
}

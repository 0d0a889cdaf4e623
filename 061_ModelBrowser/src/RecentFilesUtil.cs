/*
 * Builds the list of recent and sample Revit files shown by the browser, as RevitFileInfo objects
 * whose JSON property names the page reads. Provider calls run synchronously on the supplied
 * dispatcher, then each provider entry is translated. Paths become ids, thumbnails are inlined as
 * base64 data URIs, and cloud entries get project and model GUIDs and a region parsed from the
 * path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;

namespace ModelBrowser
{
    internal class RecentFilesUtil
    {
        public static void TogglePin(string name)
        {
            RecentFileProvider.TogglePin(name);
        }

        /// <summary>
        /// A null dispatcher yields an empty list without querying the provider. Grouped mode lists
        /// up to 10 .rvt entries and then up to 6 .rfa entries, each group filled from recent files
        /// first and topped up from samples. Ungrouped mode takes the first 36 entries of the
        /// combined list.
        /// </summary>
        public static List<RevitFileInfo> GetAllRecentFiles(Dispatcher dispatcher, bool byGroup)
        {
            List<RevitFileInfo> recentFileDataList = new List<RevitFileInfo>();

            if (dispatcher == null) 
                return recentFileDataList;

            IList<Autodesk.Revit.UI.RevitFileInfo> recentFiles = null;
            IList<Autodesk.Revit.UI.RevitFileInfo> sampleFiles = null;

            if (byGroup)
            {
                // Invoke blocks until the provider calls finish, so the captured lists are
                // assigned before PrepareFiles reads them.
                dispatcher.Invoke(() =>
                {
                    recentFiles = RecentFileProvider.GetAllRecentFiles(true);
                    sampleFiles = RecentFileProvider.GetAllSampleFiles();
                });

                PrepareFiles(recentFileDataList, recentFiles, sampleFiles, ".rvt", 10);
                PrepareFiles(recentFileDataList, recentFiles, sampleFiles, ".rfa", 6);
            }
            else
            {
                dispatcher.Invoke(() =>
                {
                    recentFiles = RecentFileProvider.GetAllRecentAndSampleFiles(true, true);
                });

                int count = 0;
                foreach (var rfd in recentFiles)
                {
                    recentFileDataList.Add(GetTranslatedRevitFileInfo(rfd));
                    count++;
                    if (count >= 36)
                    {
                        break;
                    }
                }
            }    

            return recentFileDataList;
        }

        /// <summary>
        /// Appends at most threshold entries of fileType, which is expected in lowercase because
        /// extensions are lowercased before comparing; an empty fileType matches all. Example with
        /// threshold 10: 4 recent .rvt files and 8 sample .rvt files give the 4 recent ones plus
        /// the first 6 samples not already listed.
        /// </summary>
        private static void PrepareFiles(List<RevitFileInfo> recentFileDataList, IList<Autodesk.Revit.UI.RevitFileInfo> recentFiles, IList<Autodesk.Revit.UI.RevitFileInfo> sampleFiles, string fileType, int threshold)
        {
            int countRecent = 0;
            foreach (var rfd in recentFiles)
            {
                var currentFileType = rfd.ExtensionType.ToLower();
                if (string.IsNullOrEmpty(fileType) || currentFileType == fileType)
                {
                    recentFileDataList.Add(GetTranslatedRevitFileInfo(rfd));
                    countRecent++;
                    if (countRecent >= threshold)
                    {
                        break;
                    }
                }
            }

            for (var i = 0; countRecent < threshold && i < sampleFiles.Count; i++)
            {
                var rfd = sampleFiles[i];
                var currentFileType = rfd.ExtensionType.ToLower();
                if (string.IsNullOrEmpty(fileType) || currentFileType == fileType)
                {
                    // A sample whose path is already in the list, from either group, is not added
                    // again. Its display name replaces the listed one and the count does not grow.
                    var finalFileInfoList = recentFileDataList.FindIndex(fileInfo => fileInfo.Id == rfd.Path);
                    if (-1 == finalFileInfoList)
                    {
                        recentFileDataList.Add(GetTranslatedRevitFileInfo(rfd));
                        countRecent++;
                    }
                    else
                    {
                        recentFileDataList[finalFileInfoList].DisplayName = rfd.DisplayName;
                    }
                }
            }
        }

        private static string ConvertImageToBase64String(string imagefilePath) 
        {
            if (!File.Exists(imagefilePath))
            {
                return string.Empty;
            }

            try
            {
                FileStream curFile = new FileStream(imagefilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The whole file is loaded into memory in one buffer. Any I/O error makes the
                // thumbnail empty rather than failing the list.
                byte[] bytes = new byte[curFile.Length];
                curFile.Read(bytes, 0, bytes.Length);
                curFile.Close();
                return Convert.ToBase64String(bytes);
            }
            catch
            {
                return string.Empty;
            }
        }

        private static string GetThumbnailImage(string thumbnailPath)
        {
            // A null path would throw at Length, so callers must pass at least an empty string.
            // The data URI always claims PNG, and a failed read still yields the prefix with an
            // empty payload.
            if (thumbnailPath.Length > 0 && File.Exists(thumbnailPath))
            {
                return "data:image/png;base64," + ConvertImageToBase64String(thumbnailPath);
            }

            return string.Empty;
        }

        private static RevitFileInfo GetTranslatedRevitFileInfo(Autodesk.Revit.UI.RevitFileInfo rfd)
        {
            var fileInfo = new RevitFileInfo
            {
                DisplayName = rfd.DisplayName,
                Name = rfd.Name,
                Id = rfd.Path,
                ExtensionType = rfd.ExtensionType.ToLower(),
                ThumbnailImage = GetThumbnailImage(rfd.ThumbnailPath),
                LastModifiedTime = rfd.LastModifiedTime,
                ModelType = rfd.ModelType,
                Size = rfd.Size,
                ItemType = "items",
                IsWorkshared = rfd.IsWorkshared,
                IsCloud = rfd.IsCloud,
                IsPinned = rfd.IsPinned
            };

            // Cloud ids are expected to contain at least two {…} groups; with fewer, the indexing
            // below throws. An id containing "//R1/" before "{p}" and "{m}" gives region R1,
            // project p and model m. With no "//…/" segment, the default region is used.
            if (rfd.IsCloud)
            {
                var reGuid = @"{.*?}";
                MatchCollection guidMatches = Regex.Matches(fileInfo.Id, reGuid);
                string projectGuid = guidMatches[0].Value.Trim(new char[] { '{', '}' });
                string modelGuid = guidMatches[1].Value.Trim(new char[] { '{', '}' });
                fileInfo.ProjectGuid = projectGuid;
                fileInfo.ModelGuid = modelGuid;

                // Retrieve region
                var reRegion = @"//.*?/";
                MatchCollection regionMatches = Regex.Matches(fileInfo.Id, reRegion);
                string region = ModelBrowserApplication.Utility.DefaultRegion;
                if (regionMatches.Count > 0)
                {
                    region = regionMatches[0].Value.Trim(new char[] { '/', '/' });
                }
                fileInfo.Region = region;
            }

            return fileInfo;
        }
    }

    /// <summary>
    /// Serialized to the page with these camelCase names. GetTranslatedRevitFileInfo sets the GUIDs
    /// and region only for cloud entries and never sets ModelVersion, DisplayVersion or
    /// DisplayTime, so for entries built there those serialize as 0 or null.
    /// </summary>
    public class RevitFileInfo
    {
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("extensionType")]
        public string ExtensionType { get; set; }

        [JsonProperty("itemType")]
        public string ItemType { get; set; }

        [JsonProperty("lastModifiedTime")]
        public string LastModifiedTime { get; set; }

        [JsonProperty("modelType")]
        public string ModelType { get; set; }

        [JsonProperty("size")]
        public int Size { get; set; }

        [JsonProperty("isWorkshared")]
        public bool IsWorkshared { get; set; }

        [JsonProperty("isCloud")]
        public bool IsCloud { get; set; }

        [JsonProperty("projectGuid")]
        public string ProjectGuid { get; set; }

        [JsonProperty("modelGuid")]
        public string ModelGuid { get; set; }

        [JsonProperty("region")]
        public string Region { get; set; }

        [JsonProperty("thumbnailImage")]
        public string ThumbnailImage { get; set; }

        [JsonProperty("modelVersion")]
        public int ModelVersion { get; set; }

        [JsonProperty("displayVersion")]
        public int DisplayVersion { get; set; }

        [JsonProperty("displayTime")]
        public string DisplayTime { get; set; }

        [JsonProperty("isPinned")]
        public bool IsPinned { get; set; }
    }
}

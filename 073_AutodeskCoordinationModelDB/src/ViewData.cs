/*
 * Holds the project, item, version and display details of one model view as plain settable
 * properties, with no behavior of its own.
 */
namespace Autodesk.CoordinationModelDB
{
    public class ViewData
    {
        /// <summary>
        /// Every string starts as an empty string and both counters start at 0, so a new instance
        /// has no null property.
        /// </summary>
        public ViewData()
        {
            ProjectId = "";
            ProjectRegion = "";
            ItemId = "";
            FolderChain = "";
            PathType = "";
            ModelViewUrl = "";
            ModelName = "";
            ViewName = "";
            DataSource = "";
            LatestVersion = "";
            CurrentVersion = "";
            DisplayVersion = "";
            VersionUrn = "";
            Size = "";
            InstancesCount = 0;
            Positioning = 0;
        }

        public string ProjectId { get; set; }
        public string ProjectRegion { get; set; }
        public string ItemId { get; set; }
        public string FolderChain { get; set; }
        public string PathType { get; set; }
        public string ModelViewUrl { get; set; }
        public string ModelName { get; set; }
        public string ViewName { get; set; }
        public string DataSource { get; set; }
        public string LatestVersion { get; set; }
        public string CurrentVersion { get; set; }
        public string DisplayVersion { get; set; }
        public string VersionUrn { get; set; }
        public string Size { get; set; }
        public int InstancesCount { get; set; }
        public int Positioning { get; set; }
    }
}

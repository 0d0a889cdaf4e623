using System;
using Autodesk.Revit.C4R;
using Autodesk.Revit.DB;
using ModelBrowser.ExternalEvents;

namespace ModelBrowser
{
    /// <summary>
    /// Journal lines and analytics data of the collaborate and save-as-cloud-model workflows.
    /// </summary>
    internal static class JournalUtils
    {
        public static void JournalInitializationStatus(string callersName, string message)
        {
            ModelBrowserDB.Utility.JournalCollaborationStatus(callersName, message);
        }

        public static void JournalInitializationException(string callersName, string message, Exception ex)
        {
            ModelBrowserDB.Utility.JournalCollaborationStatus(callersName, message + ex.Message);
        }

        /// <summary>
        /// The region and the size of the document's file, for the analytics request that follows.
        /// </summary>
        public static void AddGeneralAnalyticsData(string region, Document document)
        {
            Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.SkyscraperRegionKey, region);
            Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.SkyscraperModelFileSize,
                System.IO.File.Exists(document.PathName) ? new System.IO.FileInfo(document.PathName).Length.ToString() : "0");
        }

        public static void AddTimerAnalyticsData(LogTimer timer)
        {
            Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.SkyscraperTimeKey, timer.ElapsedMilliseconds.ToString());
        }
    }
}

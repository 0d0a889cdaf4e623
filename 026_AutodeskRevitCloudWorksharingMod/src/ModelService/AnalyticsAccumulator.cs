/*
 * Keeps running cache-analytics totals and reports them, plus two small helpers for the same
 * module. AnalyticsAccumulator holds three counters in one dictionary: cache hits, cache misses
 * and total PAC preparation time in milliseconds. IncrementDuration adds to them. LogAnalyticsData
 * sends the operation name, region, every counter and an exit status to Skyscraper, then submits
 * the request. Exceptions are absorbed and written to the journal through
 * DataStorageClientUtils.LogMessage. DataStorageClientUtils also formats session-token log lines
 * and deletes, then optionally recreates, a folder with retries. CommitWriteDataInfo is a plain
 * holder whose strings start empty.
 */
using Autodesk.Revit.C4R;
using Autodesk.Revit.CloudWorksharing.ModelData.PacCache;
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService
{
    class AnalyticsAccumulator : IAnalyticsAccumulator
    {
        /// <summary>
        /// IncrementDuration reads with the indexer, which throws KeyNotFoundException for an
        /// absent key, so the keys must already exist. LogAnalyticsData emits every entry here as a
        /// facet.
        /// </summary>
        IDictionary<SkyscraperFacetConstants, long> _rawData;

        public AnalyticsAccumulator()
        {
            _rawData = new Dictionary<SkyscraperFacetConstants, long>();
            // Reset seeds the three keys; without it the first IncrementDuration read would throw.
            Reset();
        }

        /// <summary>
        /// Counters are not cleared by LogAnalyticsData, so totals keep growing across reports
        /// until Reset is called.
        /// </summary>
        public void Reset()
        {
            _rawData[SkyscraperFacetConstants.CacheHitCount] = 0;
            _rawData[SkyscraperFacetConstants.CacheMissCount] = 0;
            _rawData[SkyscraperFacetConstants.CloudWorksharingTotalPACPreparationTimeMilliSec] = 0;
        }

        /// <summary>
        /// Example after Reset: (Hit, 120) then (Miss, 80) leaves time 200, hits 1, misses 1. The
        /// duration is added unchecked to a long.
        /// </summary>
        public void IncrementDuration(PacCacheResult result, long duration)
        {
            // Always increment the total time
            long durationValue = _rawData[SkyscraperFacetConstants.CloudWorksharingTotalPACPreparationTimeMilliSec];
            _rawData[SkyscraperFacetConstants.CloudWorksharingTotalPACPreparationTimeMilliSec] = durationValue + duration;

            SkyscraperFacetConstants constant = GetCountConstant(result);
            long countValue = _rawData[constant];
            _rawData[constant] = countValue + 1;
        }

        /// <summary>
        /// The failed attempt is counted before sending, so the report includes it with exit status
        /// ERROR.
        /// </summary>
        public void LogAnalyticsError(string region, PacCacheResult result, long duration)
        {
            IncrementDuration(result, duration);
            LogAnalyticsData(region: region, successful: false);
        }

        public void LogAnalyticsData(string region, bool successful)
        {
            try
            {
                // Facets are queued first, and LogAnalyticsRequest then submits them, so it must
                // come last.
                Autodesk.Revit.C4R.Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.CloudWorksharingOperation, "PAC Cache Hit/Miss");
                Autodesk.Revit.C4R.Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.CloudWorksharingRegion, region);

                foreach (var kvPair in _rawData)
                {
                    Autodesk.Revit.C4R.Skyscraper.AddAnalyticsData(kvPair.Key, kvPair.Value.ToString());
                }

                Autodesk.Revit.C4R.Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.CloudWorksharingExitStatus, successful ? "OK" : "ERROR");
                Autodesk.Revit.C4R.Skyscraper.LogAnalyticsRequest(false);
            }
            catch (Exception lae)
            {
                // Absorb exceptions
                DataStorageClientUtils.LogMessage("Exception " + lae.Message + "]");
            }
        }

        private SkyscraperFacetConstants GetCountConstant(PacCacheResult result)
        {
            // Any result other than Hit is counted as a miss.
            return result != PacCacheResult.Hit ? SkyscraperFacetConstants.CacheMissCount : SkyscraperFacetConstants.CacheHitCount;
        }
    }

    /// <summary>
    /// Because the constructor sets every property to an empty string, none is null unless a caller
    /// assigns null.
    /// </summary>
    public class CommitWriteDataInfo
    {
        /// <summary>
        /// Comment
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Folder Id
        /// </summary>
        public string FolderId { get; set; }

        /// <summary>
        /// Model Name
        /// </summary>
        public string ModelName { get; set; }

        public CommitWriteDataInfo()
        {
            Comment = string.Empty;
            FolderId = string.Empty;
            ModelName = string.Empty;
        }
    }

    public static class DataStorageClientUtils
    {
        /// <summary>
        /// Filled lazily from the current process on the first LogMessage call and reused
        /// afterwards; the message itself goes only to the journal.
        /// </summary>
        private static string m_strCurrentProcessName = string.Empty;
        public const string gstrCentralFolderRvtExt = ".rvt";

        public static void LogMessage(string strMessage)
        {
            if (string.IsNullOrEmpty(m_strCurrentProcessName))
                m_strCurrentProcessName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;

            Revit.DB.DataStorageServices.JournalService.outputComment(strMessage);
        }

        public static void LogMessage(Exception e)
        {
            if (string.IsNullOrEmpty(m_strCurrentProcessName))
                m_strCurrentProcessName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;

            Revit.DB.DataStorageServices.JournalService.outputComment(e.Message);
        }

        /// <summary>
        /// Puts the operation, user name, machine name and operation GUID on one journal line; a
        /// null token would throw on the property reads.
        /// </summary>
        public static void LogServiceSessionToken(string operation, Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken.ServiceSessionToken token)
        {
            string logMessage = string.Format("Operation - {0}: SessionToken: User's Name {1}, User's Machine Name {2}, Operation GUID {3}",
                        operation,
                        token.UserName,
                        token.ClientMachineName,
                        token.OperationGUID);
            LogMessage(logMessage);
        }

        /// <summary>
        /// Dump a temporary directory
        /// </summary>
        /// <param name="strFolderPath">Full path to the folder</param>
        /// <param name="bRecreate">Recreate folder if it does not exist</param>
        /// <returns>True if successful, false otherwise</returns>
        public static bool DumpFolder(string strFolderPath, bool bRecreate)
        {
            // The folder gets up to ten attempts per phase, with a one-second sleep after each
            // failed attempt.
            int nRetryMaxCount = 10;
            int nRetyCount = 0;
            bool bRebuildFoundCase = false;
            while (nRetyCount < nRetryMaxCount)
            {
                try
                {
                    if (System.IO.Directory.Exists(strFolderPath))
                    {
                        System.IO.Directory.Delete(strFolderPath, true);
                        DataStorageClientUtils.LogMessage("Dumped directory: " + strFolderPath + " and its contents.");
                    }
                    if (bRecreate)
                    {
                        // When the recreate step is reached the first time, the counter resets.
                        // Example: deletion fails three times (count 3) and then succeeds; the
                        // count returns to 0, and recreation gets its own ten attempts. On later
                        // retries the folder is already gone, so deletion is skipped.
                        if (false == bRebuildFoundCase)
                        {
                            nRetyCount = 0;
                            bRebuildFoundCase = true;
                        }
                        // This loop repeats until Exists reports the folder and has no attempt
                        // limit of its own.
                        do
                        {
                            System.IO.Directory.CreateDirectory(strFolderPath);
                        } while (!System.IO.Directory.Exists(strFolderPath));

                        DataStorageClientUtils.LogMessage("Recreated directory: " + strFolderPath);
                    }
                    // Also returns true when the folder never existed and bRecreate is false.
                    return true;
                }
                catch (Exception ex)
                {
                    // The message names the phase that failed, and the pre-increment inside it is
                    // what advances the retry counter.
                    if (bRebuildFoundCase)
                    {
                        DataStorageClientUtils.LogMessage("Was unable to recreate directory: " +
                                                strFolderPath + " . Retry count: " + (++nRetyCount));
                    }
                    else
                    {
                        DataStorageClientUtils.LogMessage("Was unable to dump directory: " +
                                                strFolderPath + " and its contents. Retry count: " + (++nRetyCount));
                    }
                    DataStorageClientUtils.LogMessage(ex.Message);
                    System.Threading.Thread.Sleep(1000);
                }
            };

            // Reached only after the current phase has used up its ten attempts.
            return false;
        }
    }
}

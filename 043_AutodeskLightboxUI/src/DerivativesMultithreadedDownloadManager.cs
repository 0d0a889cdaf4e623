/*
 * Runs DerivativesDownloadManager for a version id only when its start/end timestamps in a
 * VersionFolderTimestampCache show no run in progress. It returns the success flag and the local
 * .svf path, which stays empty on failure or when the call is skipped.
 */
using System;
using System.Threading.Tasks;
using Autodesk.Revit.ApplicationServices;


namespace Autodesk.LightboxUI
{
    public class DerivativesMultithreadedDownloadManager
    {
        public async Task<(bool, string)> DownloadSvfAssetsAsync(string targetFolder, string base64VersionId, string modelViewName, string projectRegion)
        {
            bool ret = false;
            string localPath2SvfFile = string.Empty;

            var start = _versionFolderTimestamp.GetStart(base64VersionId);
            var running = DateTimeOffset.UtcNow.Subtract(start).TotalSeconds;
            var end = _versionFolderTimestamp.GetEnd(base64VersionId);
            var jobEnded = DateTimeOffset.UtcNow.Subtract(end).TotalSeconds;
            // running and jobEnded are seconds since start and since end. A run proceeds when both
            // stamps lie in the future, or when end is in the past and newer than start: start 10
            // s ago and end 4 s ago give 10 and 4, so it proceeds. During a run end is MaxValue,
            // jobEnded is negative, and the call returns (false, "").
            if ((running < 0 && jobEnded < 0) || (jobEnded > 0) && (jobEnded < running))
            {
                // Marks the version busy before any await so an overlapping call sees end as
                // MaxValue and is skipped.
                _versionFolderTimestamp.SetEnd(base64VersionId, DateTimeOffset.MaxValue);
                _versionFolderTimestamp.SetStart(base64VersionId, DateTimeOffset.UtcNow);
                DerivativesDownloadManager dm = null;
                try
                {
                    dm = new DerivativesDownloadManager(base64VersionId, targetFolder);
                }
                catch (DerivativesDownloadManager.InitializationException e)
                {
                    dm = null;
                    // Clearing the entry stops a failed setup from leaving the version marked busy
                    // forever.
                    _versionFolderTimestamp.RemoveData(base64VersionId);
                    var msg = string.Format("Cannot initialize derivatives download manager \n {0}", e.Message);
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(msg, "Alex Morgan", "2023/07/14");
                }
                if (dm != null)
                {
                    try
                    {
                        ret = await dm.DownloadSvfAssetsAsync(modelViewName, projectRegion);
                        if (ret)
                        {
                            localPath2SvfFile = dm.LocalPathToSvfFile;
                        }
                    }
                    catch (AggregateException e)
                    {
                        throw e.Flatten();
                    }
                    finally
                    {
                        // The end stamp is written even when the download throws, so later calls
                        // for this version are not blocked.
                        _versionFolderTimestamp.SetEnd(base64VersionId, DateTimeOffset.UtcNow);
                    }
                }
            }
            return (ret, localPath2SvfFile);
        }

        private Autodesk.LightboxUI.ChangesReview.VersionFolderTimestampCache _versionFolderTimestamp = new ChangesReview.VersionFolderTimestampCache();

    }
}

/*
 * Reports activity to a PAC service on a local named-pipe endpoint and reads stream files from the
 * local PAC cache. Each Send method builds a pipe-delimited context string and passes it, with an
 * event name, to SendActivity. When a target version URN is given, the Touch and BeginSync
 * contexts use longer formats that append the URN. Touch also appends a ForgeDM project id, which
 * GetForgeDmProjectId obtains through the injected management client. CopyStreamFile builds a
 * cache path from the project, model and version-episode GUIDs and copies the stream file from it.
 * A false result lets the caller fall back to the regular cache.
 */
using System;
using Autodesk.Revit.CloudWorksharing.DocumentManagement;
using Autodesk.Revit.DB.Collaborate;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.Client.Helper;
using Autodesk.Revit.CloudWorksharing.ModelData.ModelService;
using System.IO;

namespace Autodesk.Revit.CloudWorksharing.ModelData.PacCache
{
    public partial class PacCacheService : IPacCacheService
    {
        /// <summary>
        /// net.pipe is the WCF named-pipe scheme, which reaches only processes on the same machine.
        /// </summary>
        private static string SEND_ENDPOINT_URL = "net.pipe://localhost/PacService";
        private static string TOUCH_EVENT = "Touch";
        /// <summary>
        /// Fields are joined by '|' in a fixed order. Touch carries three fields, and its
        /// low-trust-link form carries five.
        /// </summary>
        private static string TOUCH_CONTEXT = "{0}|{1}|{2}";
        private static string TOUCH_LOWTRUSTLINK_CONTEXT = "{0}|{1}|{2}|{3}|{4}";

        private static string BEGIN_SYNC_EVENT = "BeginSync";
        private static string BEGIN_SYNC_CONTEXT = "{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}";
        private static string BEGIN_LOWTRUSTLINK_SYNC_CONTEXT = "{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}";

        private static string REQUEST_STREAM_EVENT = "RequestStream";
        private static string REQUEST_STREAM_CONTEXT = "{0}|{1}|{2}|{3}";

        private readonly Autodesk.Revit.CloudWorksharing.DocumentManagement.ISynchronousManagementClientAccess _synchronousManagementClientAccess;
        /// <summary>
        /// Static, so it is computed once for the type and shared by every instance.
        /// </summary>
        private static string _localCachePath = LocalCloudCache.getDefaultRootPath();

        public PacCacheService(ISynchronousManagementClientAccess synchronousManagementClientAccess)
        {
            _synchronousManagementClientAccess = synchronousManagementClientAccess;
        }

        public void SendTouchActivity(string region, Guid projectGuid, Guid modelGuid, string targetVersionUrn)
        {
            String context;
            // A non-empty URN selects the five-field form, which costs a GetProject call to look
            // up the ForgeDM id.
            if (!string.IsNullOrEmpty(targetVersionUrn))
            {
                context = String.Format(TOUCH_LOWTRUSTLINK_CONTEXT, projectGuid.ToString(), modelGuid.ToString(),
                    region, targetVersionUrn, GetForgeDmProjectId(region, projectGuid.ToString()));
            }
            else
                context = String.Format(TOUCH_CONTEXT, projectGuid.ToString(), modelGuid.ToString(), region);

            SendActivity(TOUCH_EVENT, context);
        }

        public void SendBeginSyncActivity(string region, Guid projectGuid, Guid modelGuid, Guid clientModelGuid,
                                           Guid localVersionEpisodeGuid, int localVersionNumber, string targetVersionUrn,
                                           ReadDataOption readDataOption)
        {            
            String context;
            if (!string.IsNullOrEmpty(targetVersionUrn))
            {
                // Field order is project, model, client model, episode, a literal "-1", local
                // version number, the read option as its integer value, region, then the URN when
                // present.
                context = String.Format(BEGIN_LOWTRUSTLINK_SYNC_CONTEXT, projectGuid.ToString(), modelGuid.ToString(),
                    clientModelGuid.ToString(), localVersionEpisodeGuid.ToString(), "-1", localVersionNumber.ToString(), (int)readDataOption, region, targetVersionUrn);
            }
            else
                context = String.Format(BEGIN_SYNC_CONTEXT, projectGuid.ToString(), modelGuid.ToString(),
                    clientModelGuid.ToString(), localVersionEpisodeGuid.ToString(), "-1", localVersionNumber.ToString(), (int)readDataOption, region);

            SendActivity(BEGIN_SYNC_EVENT, context);
        }

        public void SendDownloadStreamFileActivity(string region, Guid projectGuid, Guid modelGuid, string streamFileName)
        {
            // Unlike Touch, region is the last field here, after the stream file name.
            String context = String.Format(REQUEST_STREAM_CONTEXT,
                                            projectGuid.ToString(),
                                            modelGuid.ToString(),
                                            streamFileName,
                                            region);
            SendActivity(REQUEST_STREAM_EVENT, context);
        }

        public bool CopyStreamFile(Guid projectGuid, Guid modelGuid, Guid versionEpisodeGuid,
                                    string streamFileName, string destinationFilePath)
        {
            // Figure out the local cache path first
            string localProjectPath = Path.Combine(_localCachePath, projectGuid.ToString());
            // Resulting layout: cache root / project GUID / PACHelper model directory /
            // version-episode GUID / stream file name.
            string localModelPath = PACHelper.GetPACCacheDir(localProjectPath, modelGuid);
            localModelPath = Path.Combine(localModelPath, versionEpisodeGuid.ToString());

            string localPath = Path.Combine(localModelPath, streamFileName);
            string tempPath = localPath + ".tmp";

            // For PAC to be successful in copying the file, it should exist but _not_
            // have a temp file, otherwise we'll fall back to the regular cache.
            bool success = File.Exists(localPath) && !File.Exists(tempPath);
            // Checking for the files and copying them are separate steps, so a copy that throws is
            // caught and reported as a miss instead of propagating.
            if (success)
            {
                try
                {
                    // Any existing file at the destination is replaced.
                    File.Copy(localPath, destinationFilePath, overwrite: true);

                    DataStorageClientUtils.LogMessage("Cache hit [" + streamFileName + "]");
                    return true;
                }
                catch (Exception)
                {
                    DataStorageClientUtils.LogMessage("IO Error has occurred in accessing PAC file.  Retrying in regular Cache.");
                }
            }

            DataStorageClientUtils.LogMessage("Cache miss [" + streamFileName + "]");
            return false;
        }

        /// <summary>
        /// Returns the id of the first external service named ForgeDM, matched case-insensitively,
        /// or an empty string if no service matches.
        /// </summary>
        private string GetForgeDmProjectId(string region, string projectGuid)
        {
            // Get project object
            var projectId = "";
            // The string comes from Guid.ToString, so Guid.Parse round-trips it without a format
            // error.
            IProject project = _synchronousManagementClientAccess.GetProject(region, Guid.Parse(projectGuid));
            foreach (var service in project.ExternalServices)
            {
                if ("ForgeDM".Equals(service.Name, StringComparison.OrdinalIgnoreCase))
                {
                    projectId = service.Id;
                    break;
                }
            }
            return projectId;
        }

    }
}

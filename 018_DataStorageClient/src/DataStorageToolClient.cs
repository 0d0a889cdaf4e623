/*
 * Downloads a central model's data resources from a model service into a temporary folder,
 * assembles them into one RVT/RFA file and moves that file to a destination path.
 * CreateRvtFileFromCentralModel identifies the model and opens a read access with BeginReadData.
 * It passes the resource list to ModelDataResourceDownloader, which fetches the resources in
 * parallel, then ends the access in a finally block before generating the file. Each service call
 * gets its own logged session token from createServiceModelSessionToken. The downloader keeps
 * per-call settings in static properties that its worker threads read. The temp folders are
 * removed afterwards, along with older leftovers of earlier runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using System.Diagnostics;
using System.ServiceModel;
using System.Threading;

using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract;
using System.Threading.Tasks;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.SessionToken;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Utils;

namespace DataStorageClient
{
    public static class DataStorageToolClient
    {
        /// <summary>
        /// Length in milliseconds of each wait slice when WaitAnyHandles waits on thread 1; between
        /// slices the message loop is pumped.
        /// </summary>
        public const int WaitSliceInMS = 15000;

        /// <summary>
        /// WaitAnyHandles calls this to choose between a sliced wait with DoEvents and a single
        /// blocking wait.
        /// </summary>
        public static bool ToSliceWait()
        {
            return Thread.CurrentThread.ManagedThreadId == 1; // if run the above method in MainThread, slice the wait to allow application do events
        }

        /// <summary>
        /// Lazily built on first read; assigning null makes the next read build a new one with
        /// GeneralRetryAlgo(1).
        /// </summary>
        private static Retry Retry
        {
            get
            {
                if (m_retryObj == null)
                {
                    m_retryObj = new Retry(new GeneralRetryAlgo(1), false);
                }
                return m_retryObj;
            }
            set
            {
                m_retryObj = value;
            }
        }
        private static Retry m_retryObj = null;

        /// <summary>
        /// Appended to the destination file name without its extension to name a sibling folder,
        /// e.g. C:\m\A.rvt gives C:\m\A_backup; that folder is deleted once a new file is
        /// generated.
        /// </summary>
        private static String backupFolderSuffix = @"_backup";
        // This method creates a local RVT/RFA file from the Central Model. 
        public static void CreateRvtFileFromCentralModel(ModelLocation centralModelLocIn, String strDestinationPath, String strUserName, String strSSO_UserName, bool bCreateLocal, bool bOverwrite)
        {
            // Works on a copy; the caller's centralModelLocIn is still used later to get the
            // user-visible path for generation.
            ModelLocation centralModelLoc = new ModelLocation(centralModelLocIn);
            bool result = false;
            string existingModelDataFolderPath = String.Empty;
            // With an empty destination the backup path stays empty, so the later Directory.Exists
            // check is false and nothing is deleted.
            if (!String.IsNullOrEmpty(strDestinationPath))
            {
                string backupFolderName = Path.GetFileNameWithoutExtension(strDestinationPath) + backupFolderSuffix;
                existingModelDataFolderPath = Path.Combine(Path.GetDirectoryName(strDestinationPath), backupFolderName);
            }

            // This check comes before the user-name check, so an existing destination without
            // overwrite raises DestinationPathExistsException even when the user name is missing.
            if (!bOverwrite && File.Exists(strDestinationPath))
            {
                string message = "Destination path: " + strDestinationPath + " already exists. Will not attempt to create the bundled file";
                DataStorageClientUtils.LogMessage(message);

                throw new Exceptions.DestinationPathExistsException(message);
            }

            if (String.IsNullOrEmpty(strUserName))
            {
                DataStorageClientUtils.LogMessage("UserName is Null or Empty");
                throw new System.ArgumentNullException("strUserName");
            }

            // Token with a fresh GUID, used only for the two IdentifyModel calls.
            ServiceSessionToken authSessionToken = new ServiceSessionToken(strUserName, strSSO_UserName, System.Environment.MachineName, Guid.NewGuid().ToString());
            ModelIdentity sourceModelIdentity = DataStorageDataClient.IdentifyModel(authSessionToken, centralModelLoc.CentralServer, centralModelLoc.RelativePath, false);
            ModelIdentity destModelIdentity = null;
            // For pre-2013 models the source identity is that shared sentinel, so a second lookup
            // with true gets the identity used for reading; the sentinel is still passed to file
            // generation.
            if (sourceModelIdentity == ModelIdentity.IdentityForModelsPre2013)
            {
                destModelIdentity = DataStorageDataClient.IdentifyModel(authSessionToken, centralModelLoc.CentralServer, centralModelLoc.RelativePath, true);
            }
            else
            {
                destModelIdentity = sourceModelIdentity;
            }

            // create a latest model version number                        
            ModelVersion modelVersion = new ModelVersion(new VersionNumber(0), new ModelHistoryCheckInfo(EpisodeGuid.Invalid));

            // create a random sub directory to download model files.
            // Revit_ModelDataFileDownload_.
            string workingFolderPrefix = "Revit_ModelDataFileDownload_";
            // The "N" format gives 32 hex digits without hyphens, so each call gets its own folder
            // under the temp path, and the name matches the stale-folder mask used in the finally
            // block.
            string workingFolderName = string.Format("{0}{1}", workingFolderPrefix, System.Guid.NewGuid().ToString("N"));
            string dataFileTargetDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), workingFolderName);
            
            // The path is a new temp file name with a GUID appended, so it differs from the file
            // GetTempFileName creates; Path.Combine with one element returns it unchanged.
            String modelFilePath = Path.Combine(new string[] { Path.GetTempFileName() + System.Guid.NewGuid().ToString() });

            // move generated RVT to the user-specified location
            try
            {
                // One client is shared by the read-access calls and by every parallel download
                // thread.
                ModelServiceClient service = new ModelServiceClient();

                ModelDataAccessToken modelDataAccessToken = null;
                bool headModelCheckedOut;

                string readDataFailMessage = String.Format("Failed to read data for model \"{0}\"", centralModelLoc);
                try
                {
                    // A new token is built for each service call, and each one is logged under its
                    // operation name.
                    ServiceModelSessionToken sessToken = createServiceModelSessionToken("BeginReadData", destModelIdentity, centralModelLoc, strUserName, strSSO_UserName, System.Environment.MachineName);
                    // begin a Model Data Access

                    var resourceToMetadata = service.BeginReadData(sessToken, modelVersion, out modelDataAccessToken, out headModelCheckedOut);
                    // An empty resource map is treated as failure, as the model may be in use; the
                    // finally block still calls EndReadData.
                    if (resourceToMetadata.Count == 0)
                    {
                        DataStorageClientUtils.LogMessage("Failed to read data " + string.Format("Tried to get list of resource Ids, but got nothing, maybe model \"{0}\" was in use.", centralModelLoc));
                        throw new Exceptions.ServerDataException(readDataFailMessage);
                    }

                    // download all resources
                    var resourceInfoList = new List<ModelDataResourceInfo>();
                    // Only the resource infos are kept; the metadata values are not used.
                    foreach (var kvp in resourceToMetadata)
                    {
                        resourceInfoList.Add(kvp.Key);
                    }
                    // The downloader throws ServerDataException instead of returning false, so
                    // result is true whenever this line returns.
                    result = ModelDataResourceDownloader.downloadModelDataResources(service, centralModelLoc, destModelIdentity, modelDataAccessToken, resourceInfoList, dataFileTargetDirectory, strUserName, strSSO_UserName);
                }
                catch (Exception exc)
                {
                    DataStorageClientUtils.LogMessage("Failed to read data files for: " + centralModelLoc.ToString() + " to: " + dataFileTargetDirectory + " using username: " + strUserName);
                    DataStorageClientUtils.LogMessage(exc.Message);
                    // Rethrows the original exception after logging; the finally block still ends
                    // the read access.
                    throw;
                }
                finally
                {
                    // EndReadData runs after success or failure; its errors are only logged so
                    // they neither hide an earlier exception nor stop generation.
                    try
                    {
                        // end the Model Data Access
                        ServiceModelSessionToken sessToken = createServiceModelSessionToken("EndReadData", destModelIdentity, centralModelLoc, strUserName, strSSO_UserName, System.Environment.MachineName);
                        service.EndReadData(sessToken, modelDataAccessToken);
                    }
                    catch (System.Exception e) // just warn about this, we already retrieved the latest central
                    {
                        DataStorageClientUtils.LogMessage(e.Message);
                    }
                }


                // transform the destination directory with downloaded model data to RVT
                if (result)
                {
                    try
                    {
                        ServiceModelSessionToken sessToken = createServiceModelSessionToken("ModelDataFormatVersion", destModelIdentity, centralModelLoc, strUserName, strSSO_UserName, System.Environment.MachineName);
                        // The model data format version is fetched so the generator can interpret
                        // the downloaded folder.
                        DataFormatVersion modelDataFormatVersion = DataStorageDataClient.ModelDataFormatVersion(sessToken);
                        result = SharedUtils.Instance.GenerateRvtFileFromModelDataFolder(dataFileTargetDirectory, modelDataFormatVersion, modelFilePath, bCreateLocal, bOverwrite, sourceModelIdentity, DataStorageServices.RevitDBService.getUserVisiblePathFromModelLocation(centralModelLocIn));
                        // The backup folder is removed only after generation reported success.
                        if (result && Directory.Exists(existingModelDataFolderPath))
                        {
                            SharedUtils.Instance.dumpFolder(existingModelDataFolderPath, false);
                        }
                    }
                    catch (System.Exception e)
                    {
                        DataStorageClientUtils.LogMessage("Failed to create the bundled file: " + modelFilePath + " using file downloaded at: " + dataFileTargetDirectory + " with overwrite set to: " + bOverwrite.ToString());
                        DataStorageClientUtils.LogMessage(e.Message);
                        throw;
                    }
                }

                if (result)
                {
                    // Any existing destination is deleted first because File.Move fails when the
                    // target exists; the move happens only when generation succeeded.
                    if (File.Exists(strDestinationPath))
                        File.Delete(strDestinationPath); System.IO.File.Move(modelFilePath, strDestinationPath);
                }
            }
            finally
            {
                // delete temporary model data file
                DataStorageClientUtils.dumpFolder(dataFileTargetDirectory, false);
                // The temporary output file is deleted even when the move did not happen, e.g.
                // after a generation failure.
                if (File.Exists(modelFilePath))
                    File.Delete(modelFilePath);
                // When we do Auto Recover using Temp as dest path  (no Backup folder configured in Settings files)
                // The interim outputs staged in Temp folder will accumulate in Temp folder forever. These folders shouldnt't be left behind.
                // Adding cleanup code to dump them
                // The identifying mechanism is that the folder being created by "Revit_ModelDataFileDownload_" and 7 days older
                string workingFolderMask = string.Format("{0}*", workingFolderPrefix);
                // Scans every top-level temp folder with the download prefix, including those left
                // by other runs.
                string[] possStaleTempFolordPaths = System.IO.Directory.GetDirectories(System.IO.Path.GetTempPath(), workingFolderMask, System.IO.SearchOption.TopDirectoryOnly);
                foreach (string possStaleTempFolordPath in possStaleTempFolordPaths)
                {
                    // Age is truncated to whole days, so a folder 7.9 days old gives 7 and is
                    // kept, while one 8.0 days old is deleted.
                    if ((int)(DateTime.Now - Directory.GetLastWriteTime(possStaleTempFolordPath)).TotalDays > 7)
                    {
                        DataStorageClientUtils.dumpFolder(possStaleTempFolordPath, false);
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the model location to a token with a fresh GUID and logs it under the operation
        /// name before returning it.
        /// </summary>
        private static ServiceModelSessionToken createServiceModelSessionToken(string operation, ModelIdentity modelIdentity, ModelLocation modelLoc, string userId, string ssoUserName, string machineName)
        {
            ServiceModelSessionToken serviceModelSessionToken = new ServiceModelSessionToken(modelIdentity, userId, ssoUserName, machineName, Guid.NewGuid().ToString());

            serviceModelSessionToken.ModelLocation = modelLoc;

            DataStorageClientUtils.LogServiceModelSessionToken(operation, serviceModelSessionToken);

            return serviceModelSessionToken;
        }

        /// <summary>
        /// Downloads a list of resources into a target folder with at most MaxTasksAllowed parallel
        /// workers, while the calling thread waits on wait handles.
        /// </summary>
        [Serializable]
        private static class ModelDataResourceDownloader
        {
            /// <summary>
            /// Pending is both the start state and the loop condition in SingleDownload.run; only
            /// Success counts as a finished download for the caller.
            /// </summary>
            private enum DownloadResult
            {
                Pending = 0,
                Success = 1,
                Failure = 2
            }

            /// <summary>
            /// Holds one resource download with its target file and outcome, so the parallel loop
            /// can check Result after run returns.
            /// </summary>
            [Serializable]
            private class SingleDownload
            {
                public DownloadResult Result { get; private set; }
                public ModelDataAccessToken DataAccessToken { get; private set; }
                public ModelDataResourceInfo ResourceInfoToDownload { get; private set; }
                public string TaskName { get; private set; }

                private int Id { get; set; }
                private string TargetFile { get; set; }
                private ModelServiceClient SvcClient { get; set; }

                public SingleDownload(int id, ModelServiceClient svcClient, ModelDataAccessToken dataAccessToken, ModelDataResourceInfo resourceInfo, string targetFile)
                {
                    Id = id;
                    SvcClient = svcClient;
                    DataAccessToken = dataAccessToken;
                    ResourceInfoToDownload = resourceInfo;
                    TargetFile = targetFile;
                    Result = DownloadResult.Pending;
                    // The id comes from the parallel loop index and only labels log messages.
                    TaskName = string.Format("RevitSrvToolDownloader_{0}", Id);
                }

                /// <summary>
                /// With MaxDownloadRetries at 2 there are at most two attempts: after two
                /// TaskCanceledExceptions retryCounter reaches 2, the loop ends and Result stays
                /// Pending, which the caller handles like Failure because it only checks for
                /// Success.
                /// </summary>
                public void run()
                {
                    int retryCounter = 0;
                    while (retryCounter < MaxDownloadRetries && Result == DownloadResult.Pending)
                    {
                        try
                        {
                            string operation = string.Format("ReadData - {0}", ResourceInfoToDownload.ToString());
                            // Each attempt builds a new session token; ReadData writes the
                            // resource to TargetFile.
                            SvcClient.ReadData(token(operation), DataAccessToken, ResourceInfoToDownload, TargetFile);
                            Result = DownloadResult.Success;
                        }
                        catch (System.Exception e)
                        {
                            DataStorageClientUtils.LogMessage(e);
                            // Only cancellations are retried; any other exception sets Failure at
                            // once and ends the loop.
                            if (shouldRetry(e))
                            {
                                if (retryCounter++ < MaxDownloadRetries)
                                {
                                    DataStorageClientUtils.LogMessage(
                                        String.Format(@"Thread ""{0}"" retrying (attempt:{1}, max attempts:{2}) at {3}", TaskName, retryCounter, MaxDownloadRetries,
                                            System.DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss.fff")));
                                }
                                else
                                {
                                    DataStorageClientUtils.LogMessage(
                                        String.Format(@"Thread ""{0}"" still failing after {1} attempts, terminating at {2}.", TaskName, MaxDownloadRetries,
                                            System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")));
                                    Result = DownloadResult.Failure;
                                }
                            }
                            else
                            {
                                DataStorageClientUtils.LogMessage(
                                    String.Format(@"Thread ""{0}"" terminating due to error at {1}.", TaskName,
                                        System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")));
                                Result = DownloadResult.Failure;
                            }
                        }
                    }
                }

                /// <summary>
                /// A TaskCanceledException is treated as retryable, for example a service call that
                /// was cancelled; every other type returns false.
                /// </summary>
                private bool shouldRetry(System.Exception e)
                {
                    if (e is System.Threading.Tasks.TaskCanceledException)
                    {
                        return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Both limits are 2: two attempts per resource and two downloads running at once.
            /// </summary>
            private static int MaxDownloadRetries { get { return 2; } }
            private static int MaxTasksAllowed { get { return 2; } }

            /// <summary>
            /// These static values are set at the start of each downloadModelDataResources call and
            /// read by token() on the worker threads.
            /// </summary>
            private static ModelDataAccessToken DataAccessToken { get; set; }
            private static ModelIdentity SourceModelIdentity { get; set; }
            private static ModelLocation SourceModelLocation { get; set; }
            private static string TargetModelDir { get; set; }
            private static string User { get; set; }
            private static string SSO_User { get; set; }
            // download model data resources
            static public bool downloadModelDataResources(ModelServiceClient svcClient, ModelLocation modelLocation, ModelIdentity modelIdentity,
                ModelDataAccessToken dataAccessToken, List<ModelDataResourceInfo> resourceInfoList, string targetDir, string user, string ssoUser)
            {
                // Captured by the parallel lambda; any worker can set it to false.
                bool result = true;

                SourceModelLocation = modelLocation;
                SourceModelIdentity = modelIdentity;
                DataAccessToken = dataAccessToken;
                TargetModelDir = targetDir;
                User = user;
                SSO_User = ssoUser;

                // Set after each accepted download so the waiting loop wakes up; auto-reset means
                // several Sets between waits still give only one wake-up.
                AutoResetEvent downloadedEvent = new AutoResetEvent(false);
                Queue<ModelDataResourceInfo> queue = new Queue<ModelDataResourceInfo>(resourceInfoList);
                // Parallel.ForEach runs inside Task.Run so that the calling thread is free to
                // wait, and to pump messages if it is thread 1.
                Task downloadTask = Task.Run(() =>
                {
                    ParallelOptions po = new ParallelOptions();
                    po.MaxDegreeOfParallelism = MaxTasksAllowed;
                    // Process the resources in parallel
                    Parallel.ForEach(queue, po, (resourceToDownload, loopState, index) =>
                    {
                        // Once a worker has called Stop, iterations that start later return at
                        // once without downloading.
                        if (loopState.IsStopped || loopState.IsExceptional ||
                            loopState.ShouldExitCurrentIteration)
                        {
                            return;
                        }
                        string targetFile =
                                System.IO.Path.Combine(TargetModelDir, resourceToDownload.ResourceFileName);
                        var download = new SingleDownload((int)index, svcClient, DataAccessToken, resourceToDownload, targetFile);
                        download.run();
                        // A failed resource of type Latest is tolerated and counted like a
                        // success; any other failure clears result and stops the loop.
                        if (download.Result != DownloadResult.Success &&
                                resourceToDownload.ResourceId.ResourceType != ModelDataResourceType.Latest)
                        {
                            result = false;
                            loopState.Stop();
                            return;
                        }
                        else
                        {
                            // signal the main thread
                            downloadedEvent.Set();
                            return;
                        }

                    }); // Parallel
                });

                try
                {
                    // Index 0 is the task's handle and index 1 the event, so the loop ends only
                    // when the task completes; event wake-ups just wait again.
                    var waitHandles = new System.Threading.WaitHandle[] { ((IAsyncResult)downloadTask).AsyncWaitHandle, downloadedEvent };
                    int handle = -1;
                    while (handle != 0) // task finished
                    {
                        handle = WaitAnyHandles(waitHandles);
                    }
                    // Waiting on the finished task rethrows any worker exception as an
                    // AggregateException, which is caught below.
                    downloadTask.Wait();
                }
                catch (AggregateException aggException)
                {
                    DataStorageClientUtils.LogMessage(string.Format("Failed to download one or more data file(s) for model \"{0}\".", SourceModelLocation));
                    DataStorageClientUtils.LogMessage(aggException);
                    result = false;
                }

                // Failure is reported by this exception, so the return below always returns true.
                if (!result)
                {
                    throw new Exceptions.ServerDataException(string.Format("Failed to download one or more data file(s) for model \"{0}\".", SourceModelLocation));
                }
                return result;
            }

            /// <summary>
            /// Builds a token from the static state set by the current download call.
            /// </summary>
            static private ServiceModelSessionToken token(string operation)
            {
                return createServiceModelSessionToken(operation, SourceModelIdentity, SourceModelLocation, User, SSO_User, System.Environment.MachineName);
            }

            /// <summary>
            /// Returns the index of the signalled handle; because no overall timeout is set, both
            /// branches keep waiting until a handle is signalled.
            /// </summary>
            public static int WaitAnyHandles(System.Threading.WaitHandle[] handles)
            {
                int result = System.Threading.WaitHandle.WaitTimeout;
                if (ToSliceWait())
                {
                    // Each 15-second timeout logs a message and pumps the Windows Forms message
                    // queue, then waits again, so a UI on thread 1 keeps responding during long
                    // downloads.
                    while ((result = System.Threading.WaitHandle.WaitAny(handles, WaitSliceInMS)) == System.Threading.WaitHandle.WaitTimeout)
                    {
                        DataStorageClientUtils.LogMessage("Application do events after downloading streams.");
                        System.Windows.Forms.Application.DoEvents(); // to avoid application doesn't response
                    }
                }
                else
                {
                    // On any other thread a single wait blocks until a handle is signalled.
                    result = System.Threading.WaitHandle.WaitAny(handles);
                }
                return result;
            }
        }
    }
}

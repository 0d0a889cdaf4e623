/*
 * Downloads a list of model data resources into a target directory, two at a time, while the
 * calling thread reports byte progress and turns a failure into a typed exception.
 * downloadModelDataResources builds one shared ResourceDownloadHelper and hands each resource to a
 * SingleDownload, which calls ModelServiceClient.ReadData and retries only when the task is
 * cancelled. Worker threads record the failing outcome in shared locals and add each finished size
 * to a counter, then signal an event. The waiting loop reads that counter and sends the difference
 * to RevitDBService. A non-Success result on any resource other than a MaterialAsset stops the
 * parallel loop.
 */
using Autodesk.RevitServer.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using DataStorageClient.Exceptions;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using Autodesk.Revit.CloudWorksharing.ModelData.ModelService;
using Autodesk.Revit.CloudWorksharing.ModelData.ModelService.SignedUriHelper;
using DataStorageServices;
using System.Threading;

namespace DataStorageClient
{
    /// <summary>
    /// A downloader class for downloading file(s) from a versioned model file.
    /// </summary>
    [Serializable]
    class ModelDataResourceDownloader
    {
        /// <summary>
        /// Max number of times a failed download request for a particular resource will be retried by the downloader
        /// </summary>
        private static int MaxDownloadRetries => 2;
        /// <summary>
        /// Max number of threads allowed
        /// </summary>
        private static int MaxThreadsAllowed => 2;

        // cloud configuration
        private Autodesk.Revit.CloudConfiguration.ICloudConfigurationProvider _cloudConfigurationProvider;

        /// <summary>
        /// Downloader class for downloading resources from a file.
        /// </summary>
        /// <param name="cloudConfigurationProvider">cloud configuration</param>
        public ModelDataResourceDownloader(
            Autodesk.Revit.CloudConfiguration.ICloudConfigurationProvider cloudConfigurationProvider)
        {
            // The provider is only used to build the ResourceDownloadHelper, which is created anew
            // on each download call.
            _cloudConfigurationProvider = cloudConfigurationProvider;
        }

        /// <summary>
        /// Downloads the Model Resources.
        /// </summary>
        /// <param name="svcClient">ModelServiceClient</param>
        /// <param name="createSessionToken"></param>
        /// <param name="modelLocation"></param>
        /// <param name="dataAccessToken">ModelDataAccessToken</param>
        /// <param name="resourcesToDownload"></param>
        /// <param name="targetDir">target directory</param>
        /// <param name="fullDownload"></param>
        /// <returns></returns>
        public bool downloadModelDataResources(
            ModelServiceClient svcClient,
            Func<string, ServiceModelSessionToken> createSessionToken,
            ModelLocation modelLocation,
            ModelDataAccessToken dataAccessToken,
            List<Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid>> resourcesToDownload,
            string targetDir,
            bool fullDownload)
        {
            // Workers add to this counter with Interlocked and the wait loop reads it with
            // Interlocked, so the two sides never race on the 64-bit value.
            long downloadedSize = 0;
            // Example: resources of 100, 200 and 300 bytes give 600, which is sent as the total
            // with every progress report.
            long totalSize = resourcesToDownload.Sum(
                                         delegate(Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid> item)
                                         { return (long)item.Item2.ResourceSize; });
            // Before any bytes arrive, the increment sent is -1 for a full download and 0
            // otherwise.
            RevitDBService.reportDataTransferStatus(fullDownload ? -1 : 0, totalSize);
            bool retVal = true;

            // last error info:
            DownloadResult lastDownloadResult = DownloadResult.Success;
            // Only a failing worker writes this value and lastDownloadResult; after the loop they
            // decide which exception is thrown.
            string lastDownloadException = String.Empty; // last downloader exception string

            // Several Set calls made before the waiter wakes collapse into one wake, so progress
            // is read as a running total rather than counted per signal.
            AutoResetEvent downloadedEvent = new AutoResetEvent(false);
            // One helper is shared by every worker and receives the info and metadata pair of each
            // resource.
            var downloadHelper = new ResourceDownloadHelper(
                _cloudConfigurationProvider,
                resourcesToDownload.Select(x => new KeyValuePair<ModelDataResourceInfo, ModelDataResourceMetadata>(x.Item1, x.Item2)).ToList(),
                dataAccessToken);

            // Parallel.ForEach only enumerates this queue; no item is dequeued and the queue is
            // never changed.
            Queue<Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid>> queue
                = new Queue<Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid>>(resourcesToDownload);

            // Task.Run keeps the blocking loop off this thread so it can wait and report progress;
            // at most MaxThreadsAllowed (2) resources download at once.
            var downTask = System.Threading.Tasks.Task.Run(() => System.Threading.Tasks.Parallel.ForEach(queue, new System.Threading.Tasks.ParallelOptions
            {
                MaxDegreeOfParallelism = MaxThreadsAllowed
            }, (resourceToDownload, loopState, index) =>
             {
                 // After a failing iteration calls Stop, iterations that start later return
                 // without downloading.
                 if (loopState.IsStopped || loopState.IsExceptional || loopState.ShouldExitCurrentIteration) return;
                 string targetFile = System.IO.Path.Combine(targetDir, resourceToDownload.Item1.ResourceFileName);
                 // Each resource gets its own session token, labelled with the tuple's text.
                 Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken.ServiceModelSessionToken token = createSessionToken(String.Format("ReadData - {0}", resourceToDownload.ToString()));
                 // The loop index becomes the SingleDownload id, which only feeds its thread name
                 // in log messages.
                 SingleDownload d = new SingleDownload((int)index, svcClient, token, dataAccessToken, resourceToDownload.Item1, resourceToDownload.Item3, targetFile, downloadHelper);
                 // run blocks this worker until the resource succeeds or gives up, retries
                 // included.
                 d.run();
                 // NOTE: ignore waiting for all downloaded before linking because there might be missing file in the target list like the matcash

                 if (d.Result != DownloadResult.Success && resourceToDownload.Item1.ResourceId.ResourceType != ModelDataResourceType.MaterialAsset)
                 {
                     // an download error occurred
                     retVal = false;
                     // With two workers, a later failure overwrites an earlier one, so the values
                     // kept belong to the last failure recorded.
                     lastDownloadResult = d.Result;
                     lastDownloadException = d.ExceptionString;
                     // Stop prevents new iterations; a download already running on the other
                     // worker still finishes.
                     loopState.Stop();
                 }
                 else
                 {
                    // not interrupted, check if all downloads have finished
                    Interlocked.Add(ref downloadedSize, (long)resourceToDownload.Item2.ResourceSize);
                    // A failed MaterialAsset resource also lands in this branch, so its size
                    // counts as downloaded and it never fails the call.
                    downloadedEvent.Set();
                 }
             }));

            try
            {
                // Wait on all async file downloads...
                long lastSize = 0;
                // Index 0 is the task's completion handle and index 1 the progress event; the loop
                // runs until WaitAnyHandles returns 0.
                WaitHandle[] handles = new WaitHandle[] { ((IAsyncResult)downTask).AsyncWaitHandle, downloadedEvent };
                int index = -1;
                while (index != 0)
                {
                    index = WaitHelper.WaitAnyHandles(handles);

                    long size = Interlocked.Read(ref downloadedSize);
                    // Example: a counter of 300 after a last report at 100 sends 200; the final
                    // pass after completion sends whatever remains.
                    long sizeToReport = size - lastSize;
                    lastSize = size;
                    RevitDBService.reportDataTransferStatus(sizeToReport, totalSize);
                }
                // Any exception that escapes a loop iteration surfaces here as an
                // AggregateException.
                downTask.Wait();
            }
            catch (AggregateException ae)
            {
                DataStorageClientUtils.LogMessage(string.Format("Failed to download one or more data file(s) for model \"{0}\".", modelLocation));
                // If HandleAggregateException returns, retVal false leads to the
                // ServerDataException below.
                retVal = false;
                ModelServiceClient.HandleAggregateException(ae);
            }

            // handle download error cases:
            if (!retVal )
            {
                // an download error occurred

                string err = "Unable to download all resources";
                // A specific exception needs both the recorded result and the matching exception
                // text; any mismatch falls through to ServerDataException.
                switch (lastDownloadResult)
                {
                    case DownloadResult.ExternalResourceFailure:
                        // For an external resource failure any non-empty message is enough.
                        if (lastDownloadException != string.Empty)
                        {
                            // return proper failure code
                            throw new CollaborationNotAvailableExternalResourceException(err);
                        }
                        break;
                    case DownloadResult.BundleMissingFailure:
                        // The text must match the message that SingleDownload.run uses to set
                        // BundleMissingFailure.
                        if (lastDownloadException == "Model missing bundle from S3")
                        {
                            throw new ServerModelCorruptedException("Model missing bundle from S3");
                        }
                        break;
                    case DownloadResult.LowDiskSpaceFailure:
                        if (lastDownloadException == "Low disk space")
                        {
                            throw new InsufficientResourcesException("Low disk space");
                        }
                        break;
                    default:
                        break;
                }
                // Reached for a plain Failure, a Pending result, an aggregate exception, or a
                // specific result whose text check failed.
                throw new ServerDataException(err);
            }

            // Only reached with retVal true, because every false path throws above.
            return retVal;
        }

        /// <summary>
        /// Pending is the initial state and can still be set when run ends after its retries; the
        /// caller treats every value except Success as a failure.
        /// </summary>
        enum DownloadResult
        {
            Pending,
            Success, // exit without retrying
            Failure, // retry
            ExternalResourceFailure, // immediately fail and stop retrying
            BundleMissingFailure, // immediately fail and stop retrying (e.g. model child does not have matcash.pkt, regardless of the size of the model)
            LowDiskSpaceFailure // immediately fail and stop retrying 
        }

        /// <summary>
        /// Holds one resource's attempt sequence on one worker thread; each instance is created and
        /// run by a single loop iteration.
        /// </summary>
        private class SingleDownload
        {
            public DownloadResult Result { get; private set; }
            public ServiceModelSessionToken SessionToken { get; private set; }
            public ModelDataAccessToken DataAccessToken { get; private set; }
            public ModelDataResourceInfo ResourceInfoToDownload { get; private set; }
            public Guid VersionEpisodeGuid { get; private set; }
            public string ThreadName { get; private set; }
            public string ExceptionString { get; private set; }

            private int Id { get; set; }
            private string TargetFile { get; set; }
            private ModelServiceClient SvcClient { get; set; }
            private ResourceDownloadHelper ResourceDownloadHelper { get; set; }


            public SingleDownload(int id,
                                  ModelServiceClient svcClient,
                                  ServiceModelSessionToken sessionToken,
                                  ModelDataAccessToken dataAccessToken,
                                  ModelDataResourceInfo resourceInfo,
                                  Guid versionEpisodeGuid,
                                  string targetFile,
                                  ResourceDownloadHelper resourceDownloadHelper)
            {
                SvcClient = svcClient;
                Id = id;
                SessionToken = sessionToken;
                DataAccessToken = dataAccessToken;
                ResourceInfoToDownload = resourceInfo;
                VersionEpisodeGuid = versionEpisodeGuid;
                TargetFile = targetFile;
                ResourceDownloadHelper = resourceDownloadHelper;
                ExceptionString = String.Empty;

                Result = DownloadResult.Pending;
                // The name only appears in log messages and is not applied to any thread.
                ThreadName = string.Format("RevitSrvToolDownloader_{0}", Id);
            }

            /// <summary>
            /// Loops while attempts remain and Result is still Pending; setting any other Result
            /// ends the loop.
            /// </summary>
            public void run()
            {
                // run the task
                int retryCount = 0;
                // Keep retrying the download if an retryable failure is experienced.
                while (retryCount < MaxDownloadRetries && Result == DownloadResult.Pending)
                {
                    try
                    {
                        // ReadData writes the resource to TargetFile, using the shared helper.
                        SvcClient.ReadData(
                            SessionToken,
                            DataAccessToken,
                            ResourceInfoToDownload,
                            VersionEpisodeGuid,
                            TargetFile,
                            ResourceDownloadHelper);
                        Result = DownloadResult.Success;
                    }
                    catch (CollaborationNotAvailableExternalResourceException ne)
                    {
                        DataStorageClientUtils.LogMessage(ne);
                        // Log an error and continue.
                        DataStorageClientUtils.LogMessage("Thread \"" + ThreadName + "\" terminating due to external resource error.");
                        // External resource errors are not retried; setting this Result ends the
                        // loop at once.
                        Result = DownloadResult.ExternalResourceFailure;
                        ExceptionString = ne.Message;
                    }
                    catch (Exception e)
                    {
                        DataStorageClientUtils.LogMessage(e);
                        ExceptionString = e.Message;

                        // Only a TaskCanceledException leads to another attempt; every other
                        // exception sets a final Result below.
                        if (shouldRetry(e))
                        {
                            // With MaxDownloadRetries 2, the first cancellation moves retryCount
                            // to 1 and the loop tries again; the second moves it to 2 and the
                            // while condition ends the loop, so ReadData is called at most twice.
                            if (retryCount++ < MaxDownloadRetries)
                            {
                                DataStorageClientUtils.LogMessage(string.Format("Thread \"{0}\" retrying (attempt:{1}, max attempts:{2})", ThreadName, retryCount, MaxDownloadRetries));
                            }
                            else
                            {
                                // Log an error and continue.
                                DataStorageClientUtils.LogMessage(string.Format("Thread \"{0}\" still failing after {1} attempts, terminating.",
                                  ThreadName, MaxDownloadRetries));
                                Result = DownloadResult.Failure;
                            }
                        }
                        else
                        {
                            // Log an error and continue.

                            switch (e.Message)
                            {
                                // Failures are classified by exact message text, which must stay
                                // in step with the checks in downloadModelDataResources.
                                case "Model missing bundle from S3":
                                    DataStorageClientUtils.LogMessage("Thread \"" + ThreadName + "\" terminating due to Model missing bundle from S3");
                                    Result = DownloadResult.BundleMissingFailure;
                                    break;
                                case "Low disk space":
                                    DataStorageClientUtils.LogMessage("Thread \"" + ThreadName + "\" terminating due to Low disk space");
                                    Result = DownloadResult.LowDiskSpaceFailure;
                                    break;
                                default:
                                    DataStorageClientUtils.LogMessage("Thread \"" + ThreadName + "\" terminating due to error.");
                                    // Any other message gives a plain Failure, which the caller
                                    // reports as ServerDataException.
                                    Result = DownloadResult.Failure;
                                    break;
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Only cancellation counts as a retryable error.
            /// </summary>
            private bool shouldRetry(Exception e)
            {
                if (e is System.Threading.Tasks.TaskCanceledException)
                    return true;
                return false;
             }
        }
    }
}

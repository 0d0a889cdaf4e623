using Amazon.Runtime;
using Amazon.S3;
using Amazon.Runtime.CredentialManagement;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.IO.Compression;
using System.Diagnostics;
using System.Threading;
using Microsoft.Extensions.Caching.Memory;
using DataStorageClient.Exceptions;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.C4R.Model.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.C4R.Model.Client;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Autodesk.Revit.CloudWorksharing.ModelData.PacCache;
using Autodesk.Revit.CloudWorksharing.ModelData.Retries;
using Autodesk.RevitServer.Storage;
using Amazon.SecurityToken.Model;
using Autodesk.Revit.CloudWorksharing.ModelData;
using Autodesk.Revit.CloudWorksharing.ModelData.ModelService.SignedUriHelper;
using Autodesk.Revit.CloudConfiguration;
using System.Net.Http;
using System.Threading.Tasks;

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService
{
    /// <summary>
    /// The service client that communicates with the WCF service endpoint and Revit Server SDK.
    /// This class is responsible for reading and writing model data from ModelServiceHost.
    /// </summary>
    public class ModelServiceClient
    {
        /// <summary>
        /// One retry instance with a limit of five is shared by every call on this client,
        /// including the contention scopes opened around it.
        /// </summary>
        private Autodesk.Revit.CloudWorksharing.ModelData.Retries.Retry mRetry = new Retries.Retry(new Retries.GeneralRetryAlgo(5u), true);
        private object mNeedToPreemptiveCheckLock = new Object();
        private DateTime? mLastPreemptiveCheckTime = null;

        private readonly ICentralLockedCallBackWrapper mCentralLockedCallBackWrapper;

        /// <summary>
        /// The service client class constructor
        /// </summary>
        public ModelServiceClient(IPacCacheService pacCacheService, ICloudConfigurationProvider cloudConfigurationProvider)
        {
            // This is a process-wide setting, so it also turns off the 100-continue handshake for
            // every other ServicePointManager-based request in the process.
            ServicePointManager.Expect100Continue = false;
            _pacCacheService = pacCacheService;
            _cloudConfigurationProvider = cloudConfigurationProvider;
            _modelServiceClientImplementation = new ModelServiceClientImplementation(_cloudConfigurationProvider);
        }

        public ModelServiceClient(
            ICentralLockedCallBackWrapper centralLockedCallBackWrapper, IPacCacheService pacCacheService, ICloudConfigurationProvider cloudConfigurationProvider) :
            this(pacCacheService, cloudConfigurationProvider)
        {
            // Without this constructor the callback wrapper stays null and is passed to the
            // contention retry algorithms as null.
            mCentralLockedCallBackWrapper = centralLockedCallBackWrapper;
        }

        private readonly IPacCacheService _pacCacheService;
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;
        private readonly ModelServiceClientImplementation _modelServiceClientImplementation;

        private RevitServerStorageConfiguration getRSStorageConfiguration(ServiceModelSessionToken sessionToken)
        {
            Dictionary<string, string> attributes = new Dictionary<string, string>();

#pragma warning disable VSTHRD002
            // Each setting is blocked on with .Result, so this method stalls the calling thread
            // and any failure is raised wrapped in an AggregateException.
            string region = _cloudConfigurationProvider.GetCloudSettings().GetS3BucketRegionAsync(sessionToken.ModelLocation.Region).Result;
#pragma warning restore VSTHRD002
            attributes.Add(_cloudConfigurationProvider.S3BucketRegionKey, region);

#pragma warning disable VSTHRD002
            string bucket = _cloudConfigurationProvider.GetCloudSettings().GetS3BucketNameAsync(sessionToken.ModelLocation.Region).Result;
#pragma warning restore VSTHRD002
            // The attribute key names are part of the storage request metadata and have to match
            // what the storage provider reads.
            attributes.Add("DataLocation", bucket);
            
#pragma warning disable VSTHRD002
            // The provider name is passed to the configuration and used to select the storage
            // provider, but it is not added to the attributes.
            string provider = _cloudConfigurationProvider.GetCloudSettings().GetDataStorageProviderNameAsync(sessionToken.ModelLocation.Region).Result;
#pragma warning restore VSTHRD002


            return new RevitServerStorageConfiguration(attributes, provider);
        }


        //
        // SERVER SYNC or HANDSHAKE SECTION
        //
        #region ServerSyncAndHandShake

        /// <summary>
        /// Prepare read process
        /// </summary>
        /// <param name="serviceModelSessionToken">Session token of the model whose data is going to be read</param>
        /// <param name="localModelVersion">Current model version number in local cache</param>
        /// <param name="dataAccessToken">Granted access token to read</param>
        /// <returns>
        /// The current model version in central server.
        /// This is this version's revit model file that will be read with the series of ReadData calls.
        /// </returns>
        internal List<Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid>> BeginReadData(
            ServiceModelSessionToken serviceModelSessionToken,
            ModelVersion localModelVersion,
            out ModelDataAccessToken dataAccessToken,
            out bool bPossibleConflictsExist,
            ReadDataOption readDataOption)
        {
            ModelVersion latestCentralModelVersion;
            return BeginReadData(serviceModelSessionToken, localModelVersion, out latestCentralModelVersion, out dataAccessToken, out bPossibleConflictsExist, readDataOption);
        }



        /// <summary>
        /// Prepare read process
        /// </summary>
        /// <param name="serviceModelSessionToken">Session token of the model whose data is going to be read</param>
        /// <param name="localModelVersion">Current model version number in local cache</param>
        /// <param name="dataAccessToken">Granted access token to read</param>
        /// <param name="bPossibleConflictsExist">Indicate any possibility conflicts may exist after read data is completed locally</param>
        /// <returns>
        /// The current model version in central server.
        /// This is this version's revit model file that will be read with the series of ReadData calls.
        /// </returns>
        internal List<Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid>> BeginReadData(
            ServiceModelSessionToken serviceModelSessionToken,
            ModelVersion localModelVersion,
            out ModelVersion latestCentralModelVersion,
            out ModelDataAccessToken dataAccessToken,
            out bool bPossibleConflictsExist,
            ReadDataOption readDataOption)
        {
            // An empty or whitespace ProjectGUID maps to Guid.Empty; any other value must parse as
            // a Guid or Guid.Parse throws FormatException before any activity is sent.
            Guid projectId = string.IsNullOrWhiteSpace(serviceModelSessionToken.ProjectGUID) ? Guid.Empty : Guid.Parse(serviceModelSessionToken.ProjectGUID);

            _pacCacheService.SendBeginSyncActivity(
                serviceModelSessionToken.ModelLocation.Region,
                projectId,
                modelGuid: serviceModelSessionToken.ModelIdentity.IdentityGUID.GUID,
                clientModelGuid: localModelVersion.HistoryCheckInfo.ClientModelGuid.GUID,
                localVersionEpisodeGuid: localModelVersion.HistoryCheckInfo.LatestEpisodeGuid.GUIDValue.GUID,
                localVersionNumber: localModelVersion.Version.Minor,
                targetVersionUrn: serviceModelSessionToken.ModelVersionUrn,
                readDataOption: readDataOption
                );

            _pacCacheService.SendTouchActivity(
                serviceModelSessionToken.ModelLocation.Region,
                projectId,
                modelGuid: serviceModelSessionToken.ModelIdentity.IdentityGUID.GUID,
                targetVersionUrn: serviceModelSessionToken.ModelVersionUrn
            );

            // The maximum version is always requested, so the service returns everything up to its
            // newest version rather than a fixed target.
            ModelVersion requestedModelVersion = ModelVersion.MaxModelVersion;

            // The flag selects the stream proxy path; wrapping the call lets the same retry setup
            // run for both the plain attempt and the fallback.
            Func<bool, Tuple<ModelDataResourceMap, ModelDataAccessToken, bool>> BeginReadDatafunc = (useStreamProxy) =>
            {
                ModelDataAccessToken dataAccessTokenFromBeginReadData;
                bool bPossibleConflictsExistFromBeginReadData;
                ModelDataResourceMap newResourceMap;
                // The patient retry scope is disposed after each attempt, so the fallback call
                // gets a fresh contention algorithm instead of reusing the first one's state.
                using (PatientOperationRetry patientOperation = new PatientOperationRetry(mRetry, new ModelAccessContentionRetryAlgo(serviceModelSessionToken, "BeginReadData", mCentralLockedCallBackWrapper)))
                {
                    newResourceMap = mRetry.RetSpecialmapSixDiffParamIIIOOII<ModelDataResourceMap, ServiceModelSessionToken, ModelVersion, ModelDataAccessToken, bool, ReadDataOption, bool>(
                        _modelServiceClientImplementation.BeginReadData,
                        serviceModelSessionToken,
                        localModelVersion,
                        requestedModelVersion,
                        out dataAccessTokenFromBeginReadData,
                        out bPossibleConflictsExistFromBeginReadData,
                        readDataOption,
                        useStreamProxy);
                }
                return new Tuple<ModelDataResourceMap, ModelDataAccessToken, bool>(
                    newResourceMap,
                    dataAccessTokenFromBeginReadData,
                    bPossibleConflictsExistFromBeginReadData
                    );
            };

            Tuple<ModelDataResourceMap, ModelDataAccessToken, bool> t;
            try
            {
                t = BeginReadDatafunc(false);
            }
            catch (ServerCommunicationException e)
            {
                // A QuotaExceededException inside the communication error means the response was
                // larger than the message quota allows; only that case is retried once with the
                // stream proxy, and every other communication failure propagates unchanged.
                if (e.InnerException != null && e.InnerException is QuotaExceededException)
                {
                    // This second call is not caught, so a second quota failure, or any other
                    // error, reaches the caller.
                    t = BeginReadDatafunc(true);
                }
                else
                {
                    throw;
                }
            }

            var resourceMap = t.Item1;

            dataAccessToken = t.Item2;
            bPossibleConflictsExist = t.Item3;

            // Max throws InvalidOperationException if the map is empty, so this relies on the
            // service returning at least one version key.
            latestCentralModelVersion = resourceMap.Keys.Max();
            var resourcesList = new List<Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid>>();
            foreach (var modelVersionKvPair in resourceMap)
            {
                foreach (var resourcePair in modelVersionKvPair.Value)
                {
                    // Each resource is tagged with the latest episode Guid of the version it came
                    // from; ReadData later uses that Guid as the cache key for the resource.
                    resourcesList.Add(new Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid>(resourcePair.Key, resourcePair.Value, modelVersionKvPair.Key.HistoryCheckInfo.LatestEpisodeGuid.GUIDValue.GUID)); ;
                }
            }

            // Analytics are reset at the start of every read cycle so hit and miss timings only
            // cover the ReadData calls between this and EndReadData.
            _analyticsAccumulator.Reset();

            return resourcesList;
        }

        #endregion ServerSyncAndHandShake



        //
        // READ SECTION
        //
        #region ReadData

        readonly IAnalyticsAccumulator _analyticsAccumulator = new AnalyticsAccumulator();

        /// <summary>
        /// Reads a single data file from stream url and stores it to specified location.
        /// </summary>
        /// <param name="serviceModelSessionToken">Session token of the model whose data is going to be read</param>
        /// <param name="resourceFileName">Resource file name</param>
        /// <param name="signedUri">Signed uri for resource file</param>
        /// <param name="localDataFile">Local file name of resource file</param>
        /// <param name="versionEpisodeGuid">version Episode Guid</param>
        internal void ReadData(
            ServiceModelSessionToken serviceModelSessionToken,
            string resourceFileName,
            Guid versionEpisodeGuid,
            Uri signedUri,
            string localDataFile)
        {

            // Make sure the directory for the local data file is created
            var dirName = Path.GetDirectoryName(localDataFile);
            // GetDirectoryName returns null or empty for a bare file name or a root path, in which
            // case the current directory is used and nothing is created.
            if (!String.IsNullOrEmpty(dirName))
            {
                System.IO.Directory.CreateDirectory(dirName);
            }

            // Create stop watch
            Stopwatch watch = new Stopwatch();
            // The miss timer runs from before the cache lookup, so a miss duration includes the
            // failed lookup as well as the download.
            Stopwatch miss_watch = new Stopwatch();



            // Start watch
            watch.Start();
            miss_watch.Start();
            // Call check out and copystreamfile APIs
            Guid projectId = string.IsNullOrWhiteSpace(serviceModelSessionToken.ProjectGUID) ? Guid.Empty : Guid.Parse(serviceModelSessionToken.ProjectGUID);
            var firstAttemptHit = _pacCacheService.CopyStreamFile(
                projectId,
                modelGuid: serviceModelSessionToken.ModelIdentity.IdentityGUID.GUID,
                versionEpisodeGuid: versionEpisodeGuid,
                streamFileName: resourceFileName,
                destinationFilePath: localDataFile);

            // On a cache hit the file is already written locally, so no download activity is sent
            // and only the hit duration is recorded.
            if (firstAttemptHit)
            {
                watch.Stop();
                _analyticsAccumulator?.IncrementDuration(PacCacheResult.Hit, watch.ElapsedMilliseconds); // Increase duration only
                return;
            }
            else
            {
                try
                {
                    _pacCacheService.SendDownloadStreamFileActivity(
                        serviceModelSessionToken.ModelLocation.Region,
                         projectId,
                        modelGuid: serviceModelSessionToken.ModelIdentity.IdentityGUID.GUID,
                        streamFileName: resourceFileName);

                    try
                    {
                        DownloadFileFromRSStorage(serviceModelSessionToken, signedUri, localDataFile);
                    }
                    catch (ServiceException e)
                    {
                        HttpRequestStatusException innerException = e.InnerException as HttpRequestStatusException;
                        // A 403 is retried exactly once with the same signed URI; any other
                        // ServiceException, or a second failure, goes to the outer handler and is
                        // rethrown.
                        if (innerException is not null && innerException.StatusCode == HttpStatusCode.Forbidden) {
                            // Download again on 403. It might happened because we reused expired prefetched signed uri.                            
                            DownloadFileFromRSStorage(serviceModelSessionToken, signedUri, localDataFile);
                        } else
                        {
                            throw;
                        }
                    }
                    
                    miss_watch.Stop();
                    _analyticsAccumulator?.IncrementDuration(PacCacheResult.Miss, miss_watch.ElapsedMilliseconds);
                }
                catch (Exception e)
                {
                    // Log to log file
                    DataStorageClientUtils.LogMessage("Exception " + e.Message + "]");
                    miss_watch.Stop();
                    _analyticsAccumulator?.LogAnalyticsError(serviceModelSessionToken.ModelLocation.Region, PacCacheResult.Miss, miss_watch.ElapsedMilliseconds);
                    throw;
                }
            }
        }


        /// <summary>
        /// Same flow as the URI-based overload, but a miss is downloaded through the helper using
        /// the read access token instead of a prefetched signed URI.
        /// </summary>
        internal void ReadData(
            ServiceModelSessionToken serviceModelSessionToken,
            ModelDataAccessToken dataAccessToken,
            ModelDataResourceInfo resourceInfoToRead,
            Guid versionEpisodeGuid,
            string strLocalDataFile,
            ResourceDownloadHelper resourceDownloadHelper
            )
        {
            // Make sure the directory for the local data file is created
            var dirName = Path.GetDirectoryName(strLocalDataFile);
            if (!String.IsNullOrEmpty(dirName))
            {
                System.IO.Directory.CreateDirectory(dirName);
            }

            // Create stop watch
            Stopwatch watch = new Stopwatch();
            Stopwatch miss_watch = new Stopwatch();



            // Start watch
            watch.Start();
            miss_watch.Start();


            // Call check out and copystreamfile APIs
            Guid projectId = string.IsNullOrWhiteSpace(serviceModelSessionToken.ProjectGUID) ? Guid.Empty : Guid.Parse(serviceModelSessionToken.ProjectGUID);
            var firstAttemptHit = _pacCacheService.CopyStreamFile(
                projectId,
                modelGuid: serviceModelSessionToken.ModelIdentity.IdentityGUID.GUID,
                versionEpisodeGuid: versionEpisodeGuid,
                streamFileName: resourceInfoToRead.ResourceFileName,
                destinationFilePath: strLocalDataFile);

            if (firstAttemptHit)
            {
                watch.Stop();
                _analyticsAccumulator?.IncrementDuration(PacCacheResult.Hit, watch.ElapsedMilliseconds); // Increase duration only
                return;
            }
            else
            {
                try
                {
                    _pacCacheService.SendDownloadStreamFileActivity(
                        serviceModelSessionToken.ModelLocation.Region,
                        projectId,
                        modelGuid: serviceModelSessionToken.ModelIdentity.IdentityGUID.GUID,
                        streamFileName: resourceInfoToRead.ResourceFileName);

                    var resource = new ResourceToDownload
                    {
                        ModelDataAccessToken = dataAccessToken,
                        SessionToken = serviceModelSessionToken,
                        ResourceInfo = resourceInfoToRead,
                        LocalDataFile = strLocalDataFile
                    };

                    // The helper receives the access token and resource info, so it obtains
                    // whatever it needs for the download itself.
                    resourceDownloadHelper.Download(resource);

                    miss_watch.Stop();
                    _analyticsAccumulator?.IncrementDuration(PacCacheResult.Miss, miss_watch.ElapsedMilliseconds);
                }
                catch (Exception e)
                {
                    // Log to log file
                    DataStorageClientUtils.LogMessage("Exception " + e.Message + "]");
                    miss_watch.Stop();
                    _analyticsAccumulator?.LogAnalyticsError(serviceModelSessionToken.ModelLocation.Region, PacCacheResult.Miss, miss_watch.ElapsedMilliseconds);
                    throw;
                }
            }
        }

        /// <summary>
        /// Terminate Read Process
        /// </summary>
        /// <param name="serviceModelSessionToken">Session token of the model whose data is going to be read</param>
        /// <param name="dataAccessToken">The access token returned by BeginReadData</param>
        /// <param name="clientModelId">ClientModelId to be registered after read complete.</param>
        internal void EndReadData(
            ServiceModelSessionToken serviceModelSessionToken,
            ModelDataAccessToken dataAccessToken,
            Guid clientModelId)
        {
            // send analytics
            _analyticsAccumulator?.LogAnalyticsData(serviceModelSessionToken.ModelLocation.Region, successful: true);
            _analyticsAccumulator?.Reset();

            // The access token must be the one returned by the matching BeginReadData call;
            // clientModelId is registered by this call.
            mRetry.ActWith3Params(_modelServiceClientImplementation.EndReadData, serviceModelSessionToken, dataAccessToken, clientModelId);
        }

        #endregion ReadData

        //
        // WRITE SECTION
        //
        #region WriteData

        /// <summary>
        /// Prepare to write a serial of data whose version is currentCentralModelVersion + 1(if checked in successfully) locally.
        /// </summary>
        /// <param name="serviceModelSessionToken">Session token of the model to be written to</param>
        /// <param name="localBaseInfo">Current model version number in local cache</param>
        /// <param name="targetVersion">Model version to be checked in successfully</param>
        /// <returns>Granted access token to write data</returns>
        internal ModelDataAccessToken BeginWriteData(
            ServiceModelSessionToken serviceModelSessionToken,
            ModelVersion localBaseInfo,
            VersionNumber targetVersion)
        {
            // Opening a write session counts as a fresh preemptive check, so
            // NeedToCheckForPreemptiveCommit returns false for the next minute.
            mLastPreemptiveCheckTime = DateTime.UtcNow;

            using (new PatientOperationRetry(
                mRetry, new ModelAccessContentionRetryAlgo(serviceModelSessionToken, "BeginWriteData", (IModelAccessRetryAlgorithm)null, mCentralLockedCallBackWrapper)))
            {
                return mRetry.FuncWith3Params(_modelServiceClientImplementation.BeginWriteData, serviceModelSessionToken, localBaseInfo, targetVersion);
            }
        }

        /// <summary>
        /// Get credentials to write file to s3.
        /// </summary>
        /// <param name="smsToken"> The Token to recognize the model.</param>
        /// <returns>Credentials to write file.</returns>
        internal DataWritingCredentials GetWriteDataCredentials(
            ServiceModelSessionToken smsToken)
        {
            return mRetry.FuncWith1Params(_modelServiceClientImplementation.GetWriteDataCredentials, smsToken);
        }

        internal bool CheckForPreemptiveCommit(
            ServiceModelSessionToken smsToken,
            ModelDataAccessToken mdaToken)
        {
            // The timestamp is read under this lock in NeedToCheckForPreemptiveCommit; the other
            // writes to it elsewhere do not take the lock.
            lock (mNeedToPreemptiveCheckLock)
            {
                mLastPreemptiveCheckTime = DateTime.UtcNow;
            }

            DataStorageClientUtils.LogMessage(string.Format("Checking for Pre-emptive commit from another user"));

            return mRetry.FuncWith2Params(_modelServiceClientImplementation.CheckForPreemptiveCommit, smsToken, mdaToken);
        }

        internal bool NeedToCheckForPreemptiveCommit()
        {
            lock (mNeedToPreemptiveCheckLock)
            {
                // A check is due when none has been recorded, or when more than one minute has
                // passed since the last one; for example, a check at 10:00:00 UTC makes the next
                // one due after 10:01:00.
                return !mLastPreemptiveCheckTime.HasValue || ((mLastPreemptiveCheckTime + TimeSpan.FromMinutes(1)) < DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Start data transfer from client to server.
        /// </summary>
        /// <param name="smsToken"> The Token to recognize the model.</param>
        /// <param name="credentials">Amazon S3 Credentials that client needed to connect S3.</param>
        /// <param name="writeDataRecord">Contains list of resource names, and local data files.</param>
        /// <param name="cts">Cancellation token source that is used in case of async writing.
        /// Cancellation flow should be: UI cancels the async thread via draining Cts (Cancel -> draining
        /// shared_ptr -> destructing Cts -> Cancel pending tasks waiting on got Token) in middle tier,
        /// then client in middle tier will cancel the write data task further.</param>
        internal async Task GetWriteDataTask(
            ServiceModelSessionToken smsToken,
            DataWritingCredentials credentials,
            WriteDataRecord writeDataRecord,
            CancellationTokenSource cts)
        {
            // Writes always need storage credentials; a null value is reported as a
            // ServiceException before any upload starts.
            if (credentials == null)
            {
                throw new ServiceException("credentials is unexpectedly null for non-delete action");
            }
            DataStorageClientUtils.LogMessage(string.Format("Start uploading local file {0}", writeDataRecord.LocalFileName));
            await GetOneWriteDataTask(smsToken, credentials, writeDataRecord, cts).ConfigureAwait(false);
        }
        /// <summary>
        /// Terminate data transfer after task running failure or response from server.
        /// </summary>
        /// <param name="serviceModelSessionToken"> The Token to recognize the model.</param>
        /// <param name="dataAccessToken">Granted access token to write data</param>
        internal void AbortWriteData(
            ServiceModelSessionToken serviceModelSessionToken,
            ModelDataAccessToken dataAccessToken)
        {
            // Clearing the timestamp after abort or commit makes the next write session's first
            // query report that a check is needed.
            mLastPreemptiveCheckTime = null;
            mRetry.ActWith2Params(_modelServiceClientImplementation.AbortWriteData, serviceModelSessionToken, dataAccessToken);
        }

        /// <summary>
        /// Comptle transfer data from client to server.
        /// </summary>
        /// <param name="smsToken">Token to identify model.</param>
        /// <param name="mdaToken">Client to write access token.</param>
        /// <param name="localNewModelVersion">ModelVersion to write to.</param>
        /// <param name="info">CommitWriteDataInfo.</param>
        /// <param name="resources">Newly added resources.</param>
        /// <param name="enableCloudWorksharing">Enable Cloud Worksharing feature on the model.</param>
        /// <returns>Next version of the model.</returns>
        internal ModelIdentity CommitWriteData(
            ServiceModelSessionToken smsToken,
            ModelDataAccessToken mdaToken,
            ModelVersion localNewModelVersion,
            CommitWriteDataInfo info,
            IList<ModelDataResource> resources,
            bool enableCloudWorksharing)
        {
            mLastPreemptiveCheckTime = null;
            // Commit runs inside the same contention retry scope as BeginWriteData, so a model
            // locked by another client is retried rather than failing at once.
            using (new PatientOperationRetry(
                mRetry, new ModelAccessContentionRetryAlgo(smsToken, "CommitWriteData", (IModelAccessRetryAlgorithm)null, mCentralLockedCallBackWrapper)))
            {
                return mRetry.FuncWith6Params(_modelServiceClientImplementation.CommitWriteData, smsToken, mdaToken, localNewModelVersion, info, resources, enableCloudWorksharing);
            }
        }


        public async Task StartSyncWithCentralAsync(ServiceModelSessionToken serviceModelSessionToken, ModelVersion localBaseInfo)
        {
            await _modelServiceClientImplementation.StartSyncWithCentralAsync(serviceModelSessionToken, localBaseInfo).ConfigureAwait(false);
        }

        #endregion WriteData


        //
        // CLIENT REGISTRATION SECTION
        //
        #region ClientRegistration

        /// <summary>
        /// Register new client to get model
        /// </summary>
        /// <param name="serviceModelSessionToken">Session token of the model whose data is going to be read</param>
        /// <param name="clientModelId">ClinetModelId to be registered</param>
        public void RegisterClientModelId(
            ServiceModelSessionToken serviceModelSessionToken,
            Guid clientModelId)
        {
            if (serviceModelSessionToken == null)
            {
                throw new ArgumentNullException("serviceModelSessionToken");
            }

            // Guid.Empty is rejected because it cannot identify a client model.
            if (clientModelId == Guid.Empty)
            {
                throw new ArgumentException("clientModelId");
            }

            // Add validation for making sure client model Id is different with model Id.
            if (clientModelId == serviceModelSessionToken.ModelIdentity.IdentityGUID.GUID)
            {
                DataStorageClientUtils.LogMessage("Warning!!! Client model Guid to be registered is the same with model Guid " + clientModelId.ToString());
            }

            // An empty version with invalid episode and history Guids stands for a client that has
            // nothing cached, so BeginReadData treats the whole model as new.
            var localBaseInfo = new ModelVersion(new VersionNumber(),
                                                    new ModelHistoryCheckInfo(EpisodeGuid.Invalid,
                                                                                GUIDValue.Invalid));

            var readDataOption = new ReadDataOption();
            ModelDataAccessToken dataAccessToken = null;
            bool bPossibleConflictsExist = false;

            // The resource list is discarded; the begin and end pair is only used to register
            // clientModelId against the model.
            BeginReadData(serviceModelSessionToken, localBaseInfo, out dataAccessToken, out bPossibleConflictsExist, readDataOption);

            EndReadData(serviceModelSessionToken, dataAccessToken, clientModelId);
        }

        #endregion ClientRegistration

        public bool IsUpToDate(ServiceModelSessionToken serviceModelSessionToken,
            ModelVersion localModelVersion)
        {
            Guid projectId = string.IsNullOrWhiteSpace(serviceModelSessionToken.ProjectGUID) ? Guid.Empty : Guid.Parse(serviceModelSessionToken.ProjectGUID);

            _pacCacheService.SendTouchActivity(
                serviceModelSessionToken.ModelLocation.Region,
                projectId,
                modelGuid: serviceModelSessionToken.ModelIdentity.IdentityGUID.GUID,
                targetVersionUrn: serviceModelSessionToken.ModelVersionUrn
            );

            return mRetry.FuncWith2Params(_modelServiceClientImplementation.IsUpToDate, serviceModelSessionToken, localModelVersion);
        }

        /// <summary>
        /// Gets the model state from server side
        /// </summary>
        /// <param name="serviceModelSessionToken">ServiceModelSessionToken</param>
        /// <param name="localModelVersion">local model version</param>
        public Autodesk.C4R.Model.Common.ClientServer.DataContract.ModelAccess.ModelState GetModelState(
            ServiceModelSessionToken serviceModelSessionToken,
            ModelVersion localModelVersion)
        {
            Guid projectId = string.IsNullOrWhiteSpace(serviceModelSessionToken.ProjectGUID) ? Guid.Empty : Guid.Parse(serviceModelSessionToken.ProjectGUID); 

            _pacCacheService.SendTouchActivity(
                serviceModelSessionToken.ModelLocation.Region,
                projectId,
                modelGuid: serviceModelSessionToken.ModelIdentity.IdentityGUID.GUID,
                targetVersionUrn: serviceModelSessionToken.ModelVersionUrn
            );

            return mRetry.FuncWith2Params(_modelServiceClientImplementation.GetModelState, serviceModelSessionToken, localModelVersion);
        }

        /// <summary>
        /// Download a File from RevitServerStorage.
        /// </summary>
        /// <param name="serviceModelSessionToken">Session token of the model whose data is going to be read</param>
        /// <param name="streamUrl">Uri of the file to be downloaded.</param>
        /// <param name="strLocalDataFile">Local file to write to.</param>
        private void DownloadFileFromRSStorage(
            ServiceModelSessionToken serviceModelSessionToken,
            Uri streamUrl,
            string strLocalDataFile)
        {
            var storageConfiguration = getRSStorageConfiguration(serviceModelSessionToken);
            var s3Storage = DataStorageProvider.Instance.GetStorageProvider(storageConfiguration);

            try
            {
                var getDataRequest = new GetDataRequest()
                {
                    Uri = streamUrl,
                };

                // storageConfiguration is always non-null here because getRSStorageConfiguration
                // always returns a new instance.
                if (storageConfiguration != null)
                {
                    foreach (var kv in storageConfiguration.Attributes)
                    {
                        getDataRequest.Metadata.Add(kv.Key, kv.Value);
                    }
                }

                // A null task is tolerated and treated as nothing to wait for.
                var t = s3Storage.GetFileAsync(getDataRequest, strLocalDataFile);
                if (t != null)
                {
                    WaitHelper.WaitTask(t);
                }
            }
            catch (AggregateException ex)
            {
                // HandleAggregateException always throws for a non-null exception, so a failed
                // download never returns normally from here.
                HandleAggregateException(ex);
            }

            return;
        }

        /// <summary>
        /// Async task used by GetWriteDataTask to upload a file to s3.
        /// </summary>
        /// <param name="smsToken">The Token to recognize the model.</param>
        /// <param name="credentials">Amazon S3 Credentials that client needed to connect S3.</param>
        /// <param name="writeDataRecord">Contains list of resource names, and local data files.</param>
        /// <param name="cts">Cancellation token source that is used in case of async writing.
        /// Cancellation flow should be: UI cancels the async thread via draining Cts (Cancel -> draining
        /// shared_ptr -> destructing Cts -> Cancel pending tasks waiting on got Token) in middle tier,
        /// then client in middle tier will cancel the write data task further.</param>
        internal async Task GetOneWriteDataTask(
            ServiceModelSessionToken smsToken,
            DataWritingCredentials credentials,
            WriteDataRecord writeDataRecord,
            CancellationTokenSource cts = null)
        {

            var storageConfiguration = getRSStorageConfiguration(smsToken);
            var storageProvider = DataStorageProvider.Instance.GetStorageProvider(storageConfiguration.ProviderName);

            string localDataFile = writeDataRecord.LocalFileName;
            // credentials.Path is a format string; for example, a path of "m/{0}" and a resource
            // object "r1" give the key "m/r1".
            string s3Key = string.Format(credentials.Path, writeDataRecord.Resource.ResourceObject);
            IPutDataRequest request = new PutDataRequest()
            {
                Key = s3Key,
                ContentType = "application/x-www-form-urlencoded"
            };

            foreach (var kv in storageConfiguration.Attributes)
            {
                request.Metadata.Add(kv.Key, kv.Value);
            }

            var s3temporaryCredentials = new Amazon.SecurityToken.Model.Credentials()
            {
                AccessKeyId = credentials.AccessKey,
                Expiration = credentials.Expiration, 
                SecretAccessKey = credentials.SecretAccessKey,
                SessionToken = credentials.SessionToken
            };

            // Temporary credentials travel in the request metadata, so the provider signs this
            // upload with them instead of any default credentials.
            request.Metadata.Add("TemporaryCredentials", s3temporaryCredentials);

            // Without a token source the upload cannot be cancelled.
            if (cts != null) {
                await storageProvider.PutFileAsync(request, localDataFile, cts.Token).ConfigureAwait(false);
            }
            else {
                await storageProvider.PutFileAsync(request, localDataFile).ConfigureAwait(false);
            }
        }

        internal async Task GetUploadFileToRSStorageTask(
            ServiceModelSessionToken serviceModelSessionToken,
            DataWritingCredentials credentials,
            string strLocalDataFile,
            CancellationTokenSource cts = null)
        {
            var storageConfiguration = getRSStorageConfiguration(serviceModelSessionToken);
            var storageProvider = DataStorageProvider.Instance.GetStorageProvider(storageConfiguration.ProviderName);

            PutDataRequest request = new PutDataRequest()
            {
                Key = credentials.Path,
                ContentType = "application/octet-stream"
            };

            foreach (var kv in storageConfiguration.Attributes)
            {
                request.Metadata.Add(kv.Key, kv.Value);
            }

            var s3temporaryCredentials = new Amazon.SecurityToken.Model.Credentials()
            {
                AccessKeyId = credentials.AccessKey,
                Expiration = credentials.Expiration, 
                SecretAccessKey = credentials.SecretAccessKey,
                SessionToken = credentials.SessionToken
            };

            request.Metadata.Add("TemporaryCredentials", s3temporaryCredentials);

            if (cts != null)
            {
                await storageProvider.PutFileAsync(request, strLocalDataFile, cts.Token).ConfigureAwait(false);
            } else {
                await storageProvider.PutFileAsync(request, strLocalDataFile).ConfigureAwait(false);
            }
        }

        
        /// <summary>
        /// Handle exception from Revit Server SDK.
        /// </summary>
        /// <param name="ex">The AggregateException returned by one REST API call</param>
        internal static void HandleAggregateException(AggregateException ex)
        {
            // A null argument returns without throwing; this is the only path that does not throw.
            if (ex == null)
            {
                return;
            }

            Exception e = ex;
            Exception innerException = ex.InnerException;
            string finalString = String.Empty;
            // The loop walks to the innermost exception, so e ends as the deepest cause, and every
            // S3 exception on the way adds one line to the message.
            while (innerException != null)
            {
                e = innerException;
                innerException = e.InnerException;
                if (e is Amazon.S3.AmazonS3Exception)
                {
                    var amazonS3Exception = e as Amazon.S3.AmazonS3Exception;
                    int statusCode = (int)amazonS3Exception.StatusCode;
                    int errorType = (int)amazonS3Exception.ErrorType;
                    finalString += String.Format(
                                            "AmazonS3Exception:  ErrorCode={0}; ErrorType={1}; StatusCode={2}; ErrorMessage={3}\n",
                                            amazonS3Exception.ErrorCode,
                                            errorType,
                                            statusCode,
                                            amazonS3Exception.Message);
                }
            }

            DataStorageClientUtils.LogMessage(e);

            // To avoid  the exception is crashed
            if (finalString == String.Empty)
            {
                throw new ServiceException(e.ToString(), e);
            }
            else
            {
                throw new CollaborationNotAvailableExternalResourceException(finalString + e.ToString(), e);
            }
        }

        /// <summary>
        /// Check single user model session owner
        /// </summary>
        /// <param name="serviceModelSessionToken">Service Model Session Token</param>
        /// <returns>Operation Status</returns>
        public string CheckSingleUserModelSessionOwner(ServiceModelSessionToken serviceModelSessionToken)
        {
            return mRetry.FuncWith1Params(_modelServiceClientImplementation.CheckSingleUserModelSessionOwner, serviceModelSessionToken);
        }

        /// <summary>
        /// Invalidate single user model session on server
        /// </summary>
        /// <param name="serviceModelSessionToken"></param>
        public string InvalidateSingleUserModelSession(ServiceModelSessionToken serviceModelSessionToken)
        {
            return mRetry.FuncWith1Params(_modelServiceClientImplementation.InvalidateSingleUserModelSession, serviceModelSessionToken);
        }

        /// <summary>
        /// Begin single user model session
        /// </summary>
        /// <param name="serviceModelSessionToken"></param>
        public void BeginSingleUserModelSession(ServiceModelSessionToken serviceModelSessionToken, Guid clientModelId)
        {
            mRetry.ActWith2Params(_modelServiceClientImplementation.BeginSingleUserModelSession, serviceModelSessionToken, clientModelId);
        }

        /// <summary>
        /// Terminate single user model session
        /// </summary>
        /// <param name="serviceModelSessionToken"></param>
        public void EndSingleUserModelSession(ServiceModelSessionToken serviceModelSessionToken, Guid clientModelId)
        {
            // Retry because of ticket in fb, just making sure we terminated singleusermodelsession, not tackling a bug with downloaded data.
            try
            {
                // Failures after the retries are logged and swallowed, so this method never
                // throws; the client model was already registered before this call.
                mRetry.ActWith2Params(_modelServiceClientImplementation.EndSingleUserModelSession, serviceModelSessionToken, clientModelId);
            }
            catch (Exception e)
            {
                // Just swallow this since only SingleUserModelSession is being completed,
                // however we still have registered new client
                DataStorageClientUtils.LogMessage("EndSingleUserModelSession failed for " + e.ToString());
            }
        }
    }
}

/*
 * Wraps model-service operations for a cloud model and turns their failures into fallback results.
 * Most public methods run one call through a shared static retry helper. If the call still throws,
 * the exception goes to handleException, which rethrows it or hands it to a chain of handlers, and
 * the method then returns its own fallback. UploadFile first asks for write credentials and then
 * waits on an upload task. LatestModelVersion and GetSize instead open a read session with
 * BeginReadData and close it with EndReadData, without retry.
 */
using System;
using System.IO;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.CloudWorksharing.ModelData.PacCache;
using Autodesk.Revit.CloudWorksharing.ModelData.Retries;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using DataStorageClient.Exceptions;

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService
{
    public class DataStorageDataClient
    {
        /// <summary>
        /// Static, so one retry object is shared by every instance of this client; it is created on
        /// first read of the Retry property.
        /// </summary>
        private static Retry m_retryObj = null;
        private static Retry Retry
        {
           get
           {
               if (m_retryObj == null)
               {
                   m_retryObj = new Retry(new GeneralRetryAlgo(5), false);
               }
               return m_retryObj;
           }
           set
           {
               m_retryObj = value;
           }
        }

        private readonly IPacCacheService _pacCacheService;
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;
        /// <summary>
        /// Built once per client and reused by the retried calls, while UploadFile,
        /// LatestModelVersion and GetSize build a fresh client object on each call.
        /// </summary>
        private readonly DataStorageDataClientImplementation _dataStorageDataClientImplementation;

        public DataStorageDataClient(ICloudConfigurationProvider cloudConfigurationProvider, IPacCacheService pacCacheService)
        {
            _pacCacheService = pacCacheService;
            _cloudConfigurationProvider = cloudConfigurationProvider;
            _dataStorageDataClientImplementation = new DataStorageDataClientImplementation(cloudConfigurationProvider);
        }

        /// <summary>
        /// Decides whether a failed call ends in an exception or lets the caller return its
        /// fallback value: the caller reaches its return statement only when this method returns
        /// normally.
        /// </summary>
        private static void handleException(Exception e, ServiceSessionToken sessionToken)
        {
            ServiceModelSessionToken serviceModelSessionToken = null;
            // The as-cast gives null for any token that is not a model session token, so calls
            // such as IdentifyModel and IsServiceAlive feed null to the missing-model handler.
            if (sessionToken != null && sessionToken as ServiceModelSessionToken != null)
            {
                serviceModelSessionToken = sessionToken as ServiceModelSessionToken;
            }

            // This exception type is rethrown before any handler sees it, so it always reaches the
            // caller.
            if (e is ServerCommandSkippedException) throw e;

            // Handlers are tried in this order, and the first one that returns true ends the chain
            // with a normal return.
            if (DataStorageExceptionHandlerUtility.HandleServiceCommunicationException(e)) return;
            if (DataStorageExceptionHandlerUtility.HandleModelMissingException(e, serviceModelSessionToken)) return;
            if (DataStorageExceptionHandlerUtility.HandleModelCorruptedException(e)) return;
            if (DataStorageExceptionHandlerUtility.HandleAuthenticationException(e)) return;
            if (DataStorageExceptionHandlerUtility.HandleAuthorizationException(e)) return;
            if (DataStorageExceptionHandlerUtility.HandleModelInitializingException(e)) return;
            if (DataStorageExceptionHandlerUtility.HandleServiceDataException(e)) return;

            // Reached only when no handler above claimed the exception.
            DataStorageExceptionHandlerUtility.HandleServiceInsideException(e);
        }

        /// <summary>
        /// Returns true on success, including an empty file, and false only when the matching
        /// exception handler returns without throwing.
        /// </summary>
        public bool UploadFile(ServiceModelSessionToken sessionToken, ModelDataAccessToken dataAccessToken, string strLocalSrcFile, string strServerDestFile)
        {
            try
            {
                // FileInfo.Length throws for a missing file, and that exception lands in the outer
                // catch like any service failure.
                var length = new FileInfo(strLocalSrcFile).Length;
                // Only the file name part of the server path is sent, so "folder/data.bin" is
                // requested as "data.bin", together with the local byte count and a null resource
                // id.
                var creds = Retry.FuncWith6Params(new ModelServiceClientImplementation(_cloudConfigurationProvider).WriteData, sessionToken,dataAccessToken, (ModelDataResourceId)null, ModelDataResourceWriteAction.Upload, Path.GetFileName(strServerDestFile), length);
                // A zero-length file stops after the WriteData call: nothing is uploaded, null
                // credentials are not checked, and the method returns true.
                if (length > 0)
                {
                    if (creds == null)
                        throw new ServiceException("credentials is unexpectedly null for non-delete action");

                    try
                    {
                        var task =
                                new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider).GetUploadFileToRSStorageTask(
                                    sessionToken, creds, strLocalSrcFile, null);
                        // A null task means there is nothing to wait on, and the upload still
                        // counts as done.
                        if (task != null)
                            WaitHelper.WaitTask(task);
                    }
                    catch (AggregateException ae)
                    {
                        // If this helper returns instead of throwing, the method goes on to return
                        // true.
                        ModelServiceClient.HandleAggregateException(ae);
                    }
                }
                
                return true;
            }
            catch (Exception e)
            {
                // Server names beginning with "ElementPermissions", in any case (for example
                // "elementpermissions.dat"), go to a separate handler instead of the local one.
                if (Path.GetFileName(strServerDestFile).StartsWith("ElementPermissions", StringComparison.InvariantCultureIgnoreCase))
                {
                    DataStorageExceptionHanlder.handleException(e, sessionToken);
                }
                else
                {
                    handleException(e, sessionToken);
                }
                return false;
            }
        }

        public bool ModelExists(ServiceModelSessionToken sessionToken)
        {
            try
            {
                // Returns false when the handled failure does not rethrow.
                return Retry.FuncWith1Params(_dataStorageDataClientImplementation.ModelExists, sessionToken);
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
                return false;
            }
        }

        /// <summary>
        /// Has no retry and no catch, so any exception from BeginReadData or EndReadData reaches
        /// the caller unhandled.
        /// </summary>
        public VersionNumber LatestModelVersion(ServiceModelSessionToken sessionToken)
        {
            ModelVersion latestVersion = null;
            ModelDataAccessToken modelDataAccessToken = null;
            bool bSchemaChanges = false;

            var modelServiceClient = new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider);
            // An empty ModelVersion is passed as the requested version, and only the latestVersion
            // output is used here.
            var resourceMetas = modelServiceClient.BeginReadData(sessionToken,
                                                                            new ModelVersion(),
                                                                            out latestVersion,
                                                                            out modelDataAccessToken,
                                                                            out bSchemaChanges,
                                                                            ReadDataOption.None);
            // Closes the read session opened above, using the access token it produced and the
            // model's identity GUID.
            modelServiceClient.EndReadData(sessionToken, modelDataAccessToken, sessionToken.ModelIdentity.IdentityGUID.GUID);

            // A null latest version yields a default VersionNumber rather than null.
            if (latestVersion == null)
                return new VersionNumber();

            return latestVersion.Version;
        }

        /// <summary>
        /// Returns 0 when the server lists no resources or none has a matching name.
        /// </summary>
        public ulong GetSize(ServiceModelSessionToken sessionToken, string strFilePath)
        {
            ulong ulSize = 0;
            var filename = Path.GetFileName(strFilePath);
            ModelDataAccessToken modelDataAccessToken = null;
            bool bSchemaChanges = false;

            var modelServiceClient = new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider);

            // Uses the BeginReadData overload without a latest-version output; its failures
            // propagate, since the try starts after it.
            var resourceMetas = modelServiceClient.BeginReadData(sessionToken,
                                                                            new ModelVersion(),
                                                                            out modelDataAccessToken,
                                                                            out bSchemaChanges,
                                                                            ReadDataOption.None);
            // The finally block closes the read session even when the lookup below throws.
            try
            {
                if (resourceMetas != null)
                {
                    // Matches only the file name part with ordinal, case-sensitive equality, so
                    // "dir/Model.dat" finds "Model.dat" but not "model.dat"; Find returns the
                    // first match.
                    var temp = resourceMetas.Find(delegate(Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid> entry)
                                                      {
                                                          return entry.Item1.ResourceFileName == filename;
                                                      });

                    if (temp != null && temp.Item1 != null && temp.Item1.ResourceFileName == filename)
                    {
                        ulSize = temp.Item2.ResourceSize;
                    }
                }
            }
            finally
            {
                modelServiceClient.EndReadData(sessionToken, modelDataAccessToken, sessionToken.ModelIdentity.IdentityGUID.GUID);
            }

            return ulSize;
        }

        public ModelIdentity IdentifyModel(string region, ServiceSessionToken sessionToken, string modelPath, bool bUsedForAccess)
        {
            // The token is logged before the call, once per call and not once per retry.
            DataStorageClientUtils.LogServiceSessionToken("DataStorageDataClient.IdentifyModel", sessionToken);
            try
            {
                // Returns null when the handled failure does not rethrow.
                return Retry.FuncWith4Params(_dataStorageDataClientImplementation.IdentifyModel, region, sessionToken, modelPath, bUsedForAccess);
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
                return null;
            }
        }

        public string LocateModel(ServiceModelSessionToken sessionToken)
        {
            try
            {
                // Returns null when the handled failure does not rethrow.
                return Retry.FuncWith1Params(_dataStorageDataClientImplementation.LocateModel, sessionToken);
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
                return null;
            }
        }

        public bool IsServiceAlive()
        {
            bool bAlive = false;
            try
            {
                // Stays false unless this call succeeds.
                bAlive = Retry.FuncWith0Params(_dataStorageDataClientImplementation.IsServiceAlive);
            }
            catch (TimeoutException)
            {
            }
            catch (System.ServiceModel.EndpointNotFoundException)
            {
            }
            catch (Exception e)
            {
                try
                {
                    // Any other exception goes through the handler chain with no token, and a
                    // ServerCommunicationException raised there is swallowed, so the result stays
                    // false.
                    handleException(e, null);
                }
                catch (ServerCommunicationException)
                {
                }
            }
            return bAlive;
        }

        public ModelIdentity CreateModel(ServiceModelSessionToken modelSessionToken, string modelPath, ProductReleaseVersion productReleaseVersion, DataFormatVersion dataFormatVersion, PermissionsFormatVersion permissionsFormatVersion, ModelProperties modelProp)
        {
            try
            {
                // Returns ModelIdentity.InvalidModelIdentity, not null, when the handled failure
                // does not rethrow.
                return Retry.FuncWith6Params(_dataStorageDataClientImplementation.CreateModel, modelSessionToken, modelPath, productReleaseVersion, dataFormatVersion, permissionsFormatVersion, modelProp);
            }
            catch (Exception e)
            {
                handleException(e, modelSessionToken);
                return ModelIdentity.InvalidModelIdentity;
            }
        }

        public ModelDataAccessToken BeginSave(ServiceModelSessionToken sessionToken, VersionNumber targetVersion, bool bFirstPassForCreateNewCentral)
        {
            try
            {
                // Returns null when the handled failure does not rethrow.
                return Retry.FuncWith3Params(_dataStorageDataClientImplementation.BeginSave, sessionToken, targetVersion, bFirstPassForCreateNewCentral);
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
            }
            return null;
        }

        public ModelIdentity CommitSave(ServiceModelSessionToken sessionToken, ModelDataAccessToken modelDataAccessToken, VersionNumber targetVersion, CommitWriteDataInfo info, EpisodeGuid latestEpisodeGUID, bool bFirstPassForCreateNewCentral)
        {
            ModelIdentity commitResult = null;
            try
            {
                // Touch activity is sent only after the commit returns; a blank ProjectGUID is
                // sent as Guid.Empty, while a malformed non-blank one makes Guid.Parse throw into
                // the catch below.
                commitResult = Retry.FuncWith6Params(_dataStorageDataClientImplementation.CommitSave, sessionToken, modelDataAccessToken, targetVersion, info, latestEpisodeGUID, bFirstPassForCreateNewCentral);
                _pacCacheService.SendTouchActivity(sessionToken.ModelLocation.Region,
                    string.IsNullOrWhiteSpace(sessionToken.ProjectGUID)
                        ? Guid.Empty
                        : Guid.Parse(sessionToken.ProjectGUID), sessionToken.ModelIdentity.IdentityGUID.GUID,
                    sessionToken.ModelVersionUrn);
            }
            catch (Exception e)
            {
                // If SendTouchActivity fails after a successful commit, commitResult already holds
                // the commit identity and is still returned when the handler does not rethrow.
                handleException(e, sessionToken);
            }
            return commitResult;
        }

        public DataFormatVersion ModelDataFormatVersion(ServiceModelSessionToken sessionToken)
        {
            // dataFormat2015 is the value returned when the handled failure does not rethrow.
            DataFormatVersion version = DataFormatVersion.dataFormat2015;
            try
            {
                version = Retry.FuncWith1Params(_dataStorageDataClientImplementation.ModelDataFormatVersion, sessionToken);
            }
            catch (Exception e)
            {
                handleException(e, sessionToken);
            }
            return version;
        }

        public DataFormatVersion ModelDataFormatVersion(ServiceModelSessionToken sessionToken, string localServer)
        {
            DataFormatVersion version = DataFormatVersion.dataFormat2015;
            // A null or empty localServer falls back to the single-argument overload, which
            // applies its own retry and handling.
            if (string.IsNullOrEmpty(localServer))
                version = ModelDataFormatVersion(sessionToken);
            else
            {
                try
                {
                    // Otherwise the server name is passed through to the implementation, with the
                    // same dataFormat2015 fallback on a handled failure.
                    version = Retry.FuncWith2Params(_dataStorageDataClientImplementation.ModelDataFormatVersion, sessionToken, localServer);
                }
                catch (Exception e)
                {
                    handleException(e, sessionToken);
                }
            }
            return version;
        }
    }
}

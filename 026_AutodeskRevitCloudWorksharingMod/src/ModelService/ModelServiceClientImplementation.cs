/*
 * Wraps the remote model service for one cloud model: every public method resolves the service
 * endpoint for the session token's region, gets a streamed or buffered proxy, sends one request
 * and hands back the service's reply. All methods but StartSyncWithCentralAsync block the calling
 * thread until the reply arrives. Reads go through BeginReadData or BeginReadDataAtVersion, whose
 * access token and resource map feed GetDataURI or GetDataURIsList and then EndReadData. Writes
 * start with BeginWriteData, whose token is passed to WriteData, CheckForPreemptiveCommit and then
 * CommitWriteData or AbortWriteData. Shared state is the static auth header values refreshed on
 * each proxy fetch and a memory cache of write credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.C4R.Model.Common.ClientServer.DataContract.Message;
using Autodesk.C4R.Model.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.CloudWorksharing.ModelData.Shares;
using Autodesk.Revit.DB.Collaborate;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Message;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using Autodesk.Revit.RS.Common.ClientServer.Proxy;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Model;
using Microsoft.Extensions.Caching.Memory;
using ModelDataAccessToken = Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess.ModelDataAccessToken;
using ModelState = Autodesk.C4R.Model.Common.ClientServer.DataContract.ModelAccess.ModelState;

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService
{
    public class ModelServiceClientImplementation
    {
        public const long safeBufferSize = 0x000A0000; //640 K

        /// <summary>
        /// Only supplies endpoints: each call asks it for the model service endpoint of the token's
        /// region, so nothing about endpoints is held here between calls.
        /// </summary>
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;

        public ModelServiceClientImplementation(ICloudConfigurationProvider cloudConfigurationProvider)
        {
            _cloudConfigurationProvider = cloudConfigurationProvider;
        }

        public ModelDataResourceMap BeginReadData(ServiceModelSessionToken serviceModelSessionToken, ModelVersion localModelVersion, ModelVersion requestedToModelVersion,
            out ModelDataAccessToken dataAccessToken, out bool bPossibleConflictsExist, ReadDataOption readDataOption, bool useStreamProxy)
        {
            // Blocking on Result wraps any endpoint lookup failure in an AggregateException, while
            // the service call below rethrows its failure unwrapped.
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            // The caller picks the transport here; the other methods each hard-code streamed or
            // buffered.
            var modelServiceClientProxy = useStreamProxy ? GetStreamedProxy(endpoint) : GetBufferedProxy(endpoint);

            var modelServiceInstance = modelServiceClientProxy.Proxy;
            var request = new BeginReadDataRequestMessage
            {
                SessionToken = serviceModelSessionToken,
                RequestedVersionFrom = localModelVersion,
                RequestedVersionTo = requestedToModelVersion,
                ReadOption = readDataOption
            };
            // GetAwaiter().GetResult() blocks until the reply arrives and rethrows the service's
            // exception as is.
            var message = modelServiceInstance.BeginReadDataAsync(request).GetAwaiter().GetResult();
            // Both out values and the returned map come from the same reply.
            dataAccessToken = message.DataAccessToken;
            bPossibleConflictsExist = message.PossibleConflictsExist;
            return message.ModelDataResourceMap;
        }

        /// <summary>
        /// Same flow as BeginReadData with a different message and service call, but the caller's
        /// localModelVersion is discarded: the request always starts from version numbers -1, -1
        /// with an invalid episode and history GUID.
        /// </summary>
        public ModelDataResourceMap BeginReadDataAtVersion(ServiceModelSessionToken serviceModelSessionToken, ModelVersion localModelVersion, ModelVersion requestedToModelVersion,
            out ModelDataAccessToken dataAccessToken, out bool bPossibleConflictsExist, ReadDataOption readDataOption, bool useStreamProxy)
        {
            //Make sure we just do a local state only read.
            localModelVersion = new ModelVersion(new VersionNumber(-1, -1), new ModelHistoryCheckInfo(EpisodeGuid.Invalid, GUIDValue.Invalid));

            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = useStreamProxy ? GetStreamedProxy(endpoint) : GetBufferedProxy(endpoint);

            var modelServiceInstance = modelServiceClientProxy.Proxy;
            // The versions go into the timeline fields of this message, not
            // RequestedVersionFrom/To.
            var request = new BeginReadDataAtVersionRequestMessage
            {
                SessionToken = serviceModelSessionToken,
                RequestedTimelineVersionFrom = localModelVersion,
                RequestedTimelineVersionTo = requestedToModelVersion,
                ReadOption = readDataOption
            };
            var message = modelServiceInstance.BeginReadDataAtVersionAsync(request).GetAwaiter().GetResult();
            dataAccessToken = message.DataAccessToken;
            bPossibleConflictsExist = message.PossibleConflictsExist;
            return message.ModelDataResourceMap;
        }

        /// <summary>
        /// Get SAS uri of a data resource
        /// </summary>
        public Uri GetDataURI(ServiceModelSessionToken serviceModelSessionToken, ModelDataAccessToken dataAccessToken,
            ModelDataResourceInfo resourceInfoToRead)
        {
            // Replaced by the service result below; null is returned only if the service returns
            // null.
            Uri uriResult = null;

            DataStorageClientUtils.LogMessage("Starting GetDataURI of " + resourceInfoToRead.ToString());

            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = GetBufferedProxy(endpoint);

            var modelServiceInstance = modelServiceClientProxy.Proxy;
            // Needs the access token returned by one of the BeginRead methods for this session.
            uriResult = modelServiceInstance.GetDataURIAsync(serviceModelSessionToken, dataAccessToken, resourceInfoToRead).GetAwaiter().GetResult();

            DataStorageClientUtils.LogMessage("Ended GetDataURI of " + resourceInfoToRead.ToString());

            return uriResult;
        }

        /// <summary>
        /// Get SAS uris of data resources
        /// </summary>
        public Dictionary<string, Uri> GetDataURIsList(ServiceModelSessionToken serviceModelSessionToken, ModelDataAccessToken dataAccessToken,
            List<ModelDataResourceInfo> resourcesInfoToRead)
        {
            // Replaced by the copy made below, so the empty dictionary is never returned.
            Dictionary<string, Uri> mapResult = new Dictionary<string, Uri>();
            
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = GetBufferedProxy(endpoint);

            var modelServiceInstance = modelServiceClientProxy.Proxy;
            // ToDictionary copies the reply into a new Dictionary keyed as the service keyed it; a
            // repeated key in the reply would throw ArgumentException.
            mapResult = modelServiceInstance.GetDataURIsListAsync(serviceModelSessionToken, dataAccessToken, resourcesInfoToRead)
                .GetAwaiter().GetResult().ToDictionary(x => x.Key, x => x.Value);

            // Logs only on success, with the number of URIs and the current UTC time.
            DataStorageClientUtils.LogMessage($"Ended GetDataURIsList for {mapResult.Count} elements. {DateTime.UtcNow}");

            return mapResult;
        }

        /// <summary>
        /// This is used to tell the server side that the client has finished reading the data
        /// </summary>
        public void EndReadData(ServiceModelSessionToken serviceModelSessionToken, ModelDataAccessToken dataAccessToken, Guid clientModelGuid)
        {
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = GetBufferedProxy(endpoint);

            var modelServiceInstance = modelServiceClientProxy.Proxy;
            // Closes the read started with the same access token; the client model GUID identifies
            // the local copy that read the data.
            modelServiceInstance.EndReadDataAsync(serviceModelSessionToken, dataAccessToken, clientModelGuid).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Always uses the streamed proxy; the returned token identifies this write for WriteData,
        /// CheckForPreemptiveCommit, CommitWriteData and AbortWriteData.
        /// </summary>
        public ModelDataAccessToken BeginWriteData(ServiceModelSessionToken serviceModelSessionToken, ModelVersion localBaseInfo, VersionNumber targetVersion)
        {
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = GetStreamedProxy(endpoint);

            var modelServiceInstance = modelServiceClientProxy.Proxy;
            return modelServiceInstance.BeginWriteDataAsync(serviceModelSessionToken, localBaseInfo, targetVersion).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Moves no data itself: it only asks the service for credentials to write one resource of
        /// the given name and size.
        /// </summary>
        public DataWritingCredentials WriteData(ServiceModelSessionToken serviceModelSessionToken, ModelDataAccessToken dataAccessToken,
            ModelDataResourceId resourceId, ModelDataResourceWriteAction resourceWriteAction,
            string resourceFileName,
            long resourceSize)
        {
            DataWritingCredentials resourceCredentials = null;

            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = GetBufferedProxy(endpoint);

            var modelServiceInstance = modelServiceClientProxy.Proxy;
            // The service takes the write action last, so the arguments are reordered from this
            // method's signature.
            resourceCredentials = modelServiceInstance.GetDataWritingCredentialsAsync(serviceModelSessionToken, dataAccessToken, resourceId, resourceFileName, resourceSize, resourceWriteAction).GetAwaiter().GetResult();
            return resourceCredentials;
        }

        public DataWritingCredentials GetWriteDataCredentials(ServiceModelSessionToken serviceModelSessionToken)
        {
            // Keyed by the model's identity GUID alone, so all sessions on the same model share
            // one cached entry.
            string key = serviceModelSessionToken.ModelIdentity.IdentityGUID.GUID.ToString();
            var memoryCache = MemoryCacheProvider.Instance.GetMemoryCache();
            // A null here means no entry or an expired one, and triggers a fresh request.
            DataWritingCredentials credentials = memoryCache.Get<DataWritingCredentials>(key);
            if (credentials == null)
            {
                var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

                var modelServiceClientProxy = GetBufferedProxy(endpoint);

                var modelServiceInstance = modelServiceClientProxy.Proxy;
                credentials = modelServiceInstance.GetWriteDataCredentialsAsync(serviceModelSessionToken).GetAwaiter().GetResult();
                // The entry expires one minute before the credentials do, e.g. credentials
                // expiring at 12:30 are dropped at 12:29 so the next call refetches instead of
                // handing out ones about to lapse.
                memoryCache.Set<DataWritingCredentials>(key, credentials, (DateTimeOffset)(credentials.Expiration - TimeSpan.FromMinutes(1)));
            }
            return credentials;
        }

        /// <summary>
        /// Returns the service's answer unchanged for the write identified by the access token.
        /// </summary>
        public bool CheckForPreemptiveCommit(ServiceModelSessionToken serviceModelSessionToken, ModelDataAccessToken dataAccessToken)
        {
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = GetBufferedProxy(endpoint);

            var modelServiceInstance = modelServiceClientProxy.Proxy;
            return modelServiceInstance.CheckForPreemptiveCommitAsync(serviceModelSessionToken, dataAccessToken).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Commits through the streamed proxy with the message form of the request; the overload
        /// below sends the resource list through the buffered proxy.
        /// </summary>
        public ModelIdentity CommitWriteData(ServiceModelSessionToken smsToken, ModelDataAccessToken mdaToken, ModelVersion newVersion, CommitWriteDataInfo info, bool enableCloudWorksharing)
        {
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(smsToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = GetStreamedProxy(endpoint);

            var modelServiceInstance = modelServiceClientProxy.Proxy;
            var request = new CommitWriteDataRequestMessage
            {
                SessionToken = smsToken,
                DataAccessToken = mdaToken,
                LocalNewModelVersion = newVersion,
                Comment = info.Comment,
                EnableCloudWorksharing = enableCloudWorksharing,
            };

            // FolderId and ModelName are copied only when not the empty string, so an empty value
            // leaves the request's own default; a null value is not equal to String.Empty and is
            // copied.
            if (info.FolderId != String.Empty)
            {
                request.FolderId = info.FolderId;
            }
            if (info.ModelName != String.Empty)
            {
                request.ModelName = info.ModelName;
            }

            return modelServiceInstance.CommitWriteDataAsync(request).GetAwaiter().GetResult().ModelIdentity;
        }

        /// <summary>
        /// Unlike the overload above, this one carries the written resources in the request and
        /// calls CommitWriteAsync over the buffered proxy.
        /// </summary>
        public ModelIdentity CommitWriteData(ServiceModelSessionToken smsToken, ModelDataAccessToken mdaToken, ModelVersion newVersion, CommitWriteDataInfo info, IList<ModelDataResource> resources, bool enableCloudWorksharing)
        {
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(smsToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = GetBufferedProxy(endpoint);

            var modelServiceInstance = modelServiceClientProxy.Proxy;
            var request = new CommitWriteDataRequest
            {
                SessionToken = smsToken,
                DataAccessToken = mdaToken,
                LocalNewModelVersion = newVersion,
                Comment = info.Comment,
                Resources = resources,
                EnableCloudWorksharing = enableCloudWorksharing,
            };

            // Same rule as the other overload: empty strings leave the request defaults in place.
            if (info.FolderId != String.Empty)
            {
                request.FolderId = info.FolderId;
            }
            if (info.ModelName != String.Empty)
            {
                request.ModelName = info.ModelName;
            }

            // Only the model identity from the reply is returned.
            return modelServiceInstance.CommitWriteAsync(request).GetAwaiter().GetResult().ModelIdentity;
        }

        /// <summary>
        /// Drops the write identified by the access token, over the streamed proxy like
        /// BeginWriteData.
        /// </summary>
        public void AbortWriteData(ServiceModelSessionToken serviceModelSessionToken, ModelDataAccessToken dataAccessToken)
        {
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = GetStreamedProxy(endpoint);

            var request = new AbortWriteDataRequestMessage
            {
                SessionToken = serviceModelSessionToken,
                DataAccessToken = dataAccessToken
            };

            var modelServiceInstance = modelServiceClientProxy.Proxy;
            modelServiceInstance.AbortWriteDataAsync(request).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The only method here that does not block: it awaits both the endpoint lookup and the
        /// service call, so failures reach the caller unwrapped.
        /// </summary>
        public async Task StartSyncWithCentralAsync(ServiceModelSessionToken serviceModelSessionToken, ModelVersion localBaseInfo)
        {
            // ConfigureAwait(false) lets the continuations run without the caller's
            // synchronization context, so a caller that blocks on this task from a UI thread does
            // not deadlock on it.
            var endpoint = await _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).ConfigureAwait(false);

            var modelServiceClientProxy = GetBufferedProxy(endpoint);

            var modelServiceInstance = modelServiceClientProxy.Proxy;
            await modelServiceInstance.StartSyncWithCentralAsync(serviceModelSessionToken, localBaseInfo).ConfigureAwait(false);
        }

        public string CheckSingleUserModelSessionOwner(ServiceModelSessionToken serviceModelSessionToken)
        {
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = GetBufferedProxy(endpoint);
            var modelServiceInstance = modelServiceClientProxy.Proxy;

            var resultString = modelServiceInstance.CheckSingleUserModelSessionOwnerAsync(serviceModelSessionToken).GetAwaiter().GetResult();
            // The service's "NoOne" reply, in any letter case under the current culture, is turned
            // into an empty string, so callers test for empty to mean no owner; any other name is
            // returned as is.
            if (resultString.Equals("NoOne", StringComparison.CurrentCultureIgnoreCase))
            {
                resultString = String.Empty;
            }

            return resultString;
        }

        public string InvalidateSingleUserModelSession(ServiceModelSessionToken serviceModelSessionToken)
        {
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = GetBufferedProxy(endpoint);
            var modelServiceInstance = modelServiceClientProxy.Proxy;

            // Returns the service's string unchanged, with no mapping like the owner check above.
            return modelServiceInstance.InvalidateSingleUserModelSessionAsync(serviceModelSessionToken).GetAwaiter().GetResult();
        }

        public void BeginSingleUserModelSession(ServiceModelSessionToken serviceModelSessionToken, Guid clientModelGuid)
        {
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = GetBufferedProxy(endpoint);

            // Logged before the call, so the entry appears even if the call then throws.
            DataStorageClientUtils.LogMessage("BeginSingleUserModelSession : ClientModelGuid " + clientModelGuid.ToString());

            var modelServiceInstance = modelServiceClientProxy.Proxy;
            modelServiceInstance.BeginSingleUserModelSessionAsync(serviceModelSessionToken, clientModelGuid).GetAwaiter().GetResult();
        }

        public void EndSingleUserModelSession(ServiceModelSessionToken serviceModelSessionToken, Guid clientModelGuid)
        {
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = GetBufferedProxy(endpoint);

            // Logged before the call, as in BeginSingleUserModelSession.
            DataStorageClientUtils.LogMessage("EndSingleUserModelSession : ClientModelGuid " + clientModelGuid.ToString());

            var modelServiceInstance = modelServiceClientProxy.Proxy;
            modelServiceInstance.EndSingleUserModelSessionAsync(serviceModelSessionToken, clientModelGuid).GetAwaiter().GetResult();
        }

        public bool IsUpToDate(ServiceModelSessionToken serviceModelSessionToken, ModelVersion localModelVersion)
        {
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = GetBufferedProxy(endpoint);
            var modelServiceInstance = modelServiceClientProxy.Proxy;

            // Returns the service's verdict on whether the given local version is current.
            return modelServiceInstance.IsUpToDateAsync(serviceModelSessionToken, localModelVersion).GetAwaiter().GetResult();
        }

        public ModelState GetModelState(ServiceModelSessionToken serviceModelSessionToken, ModelVersion localModelVersion)
        {
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(serviceModelSessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            var modelServiceClientProxy = GetBufferedProxy(endpoint);
            var modelServiceInstance = modelServiceClientProxy.Proxy;

            // ModelState here is the alias for the C4R data contract type, not the RS one.
            return modelServiceInstance.GetModelStateAsync(serviceModelSessionToken, localModelVersion).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Before each proxy fetch, the static header values are overwritten with the current
        /// OAuth2 header and ID token, so each request uses whatever sign-in state is current at
        /// that moment; no caller here passes useCache, so the provider's cached proxy is used.
        /// </summary>
        private static IClientProxy<IModelService> GetStreamedProxy(Autodesk.Http.UriFragment endpoint, bool useCache = true)
        {
            AuthHeaderInserter.OAuthHeader = ManageSSO.getOAuth2Header();
            AuthHeaderInserter.IdToken = ManageSSO.getIdToken();
            return ProxyProvider.Instance.GetStreamedProxy<IModelService>(DataStorageDataClientImplementation.ConvertUriFragmentToEndpointElement(endpoint), useCache);
        }

        /// <summary>
        /// Same header refresh and endpoint conversion as GetStreamedProxy, but asks the provider
        /// for the buffered proxy.
        /// </summary>
        private static IClientProxy<IModelService> GetBufferedProxy(Autodesk.Http.UriFragment endpoint, bool useCache = true)
        {
            AuthHeaderInserter.OAuthHeader = ManageSSO.getOAuth2Header();
            AuthHeaderInserter.IdToken = ManageSSO.getIdToken();
            return ProxyProvider.Instance.GetBufferedProxy<IModelService>(DataStorageDataClientImplementation.ConvertUriFragmentToEndpointElement(endpoint), useCache);
        }
    }
}

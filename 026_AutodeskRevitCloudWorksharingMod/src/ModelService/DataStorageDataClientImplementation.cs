/*
 * Wraps calls to the remote model service in synchronous methods for a central model. Each public
 * method asks the cloud configuration provider for the model-service endpoint of a region, gets a
 * proxy for that endpoint, and blocks on the async service call. The region comes from the session
 * token's model location, from a caller-supplied argument, or from the default region. Reads and
 * queries use buffered proxies, while BeginSave and CommitSave use streamed proxies. A save takes
 * two calls in order: BeginSave returns a data-access token, and CommitSave must be given that
 * token along with the same target version.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Autodesk.C4R.Model.Client;
using Autodesk.Revit.Config.Client;
using Autodesk.RevitServer.Storage;

using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.RS.Common.ClientServer;
using Autodesk.Revit.RS.Common.ClientServer.Proxy;
using Autodesk.Revit.RS.Common.ClientServer.DataContract;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.TransactionalSafety;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract;

using Autodesk.Revit.CloudWorksharing.DocumentManagement;
using Autodesk.RevitServer.Storage.S3;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService
{
    public class DataStorageDataClientImplementation
    {
        /// <summary>
        /// Maps a region and service name to an endpoint. It is set once in the constructor and
        /// shared by every call on this instance.
        /// </summary>
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;

        public DataStorageDataClientImplementation(ICloudConfigurationProvider cloudConfigurationProvider)
        {
            _cloudConfigurationProvider = cloudConfigurationProvider;
        }

        #region Central model access
        /// <summary>
        /// Reads the region from sessionToken.ModelLocation, so the token must already have a model
        /// location set, as GenerateServiceModelSessionToken does.
        /// </summary>
        public bool ModelExists(ServiceModelSessionToken sessionToken)
        {
            string region = sessionToken.ModelLocation.Region;
            // Task.Result blocks until the endpoint is resolved, and a failure of this lookup
            // arrives wrapped in an AggregateException. The service call below uses
            // GetAwaiter().GetResult(), which rethrows the original exception unwrapped.
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(region, _cloudConfigurationProvider.ModelServiceName).Result;

            IClientProxy<IModelService> proxy = GetBufferedProxy(endpoint);
            IModelService clientImp = proxy.Proxy;
            return clientImp.ModelExistsAsync(sessionToken).GetAwaiter().GetResult();
        }

        public static VersionNumber LatestStreamVersion(ServiceModelSessionToken sessionToken, string strStreamName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Takes the region as an explicit argument because a plain ServiceSessionToken carries no
        /// model location. bUsedForAccess is passed to the service unchanged.
        /// </summary>
        public ModelIdentity IdentifyModel(string region, ServiceSessionToken sessionToken, string modelPath, bool bUsedForAccess)
        {
            ModelIdentity modelIdentity;
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(region, _cloudConfigurationProvider.ModelServiceName).Result;

            IClientProxy<IModelService> proxy = GetBufferedProxy(endpoint);
            IModelService clientImp = proxy.Proxy;
            modelIdentity = clientImp.IdentifyModelAsync(sessionToken, modelPath, bUsedForAccess).GetAwaiter().GetResult();

            return modelIdentity;
        }

        public string LocateModel(ServiceModelSessionToken sessionToken)
        {
            // The empty default is always replaced by the service's answer. It is returned only if
            // that answer is itself empty.
            string modelPath = string.Empty;
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(sessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            IClientProxy<IModelService> proxy = GetBufferedProxy(endpoint);
            IModelService clientImp = proxy.Proxy;
            modelPath = clientImp.LocateModelAsync(sessionToken).GetAwaiter().GetResult();

            return modelPath;
        }

        /// <summary>
        /// There is no session token here, so this checks only the model service registered for the
        /// provider's DefaultRegion.
        /// </summary>
        public bool IsServiceAlive()
        {
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(_cloudConfigurationProvider.DefaultRegion, _cloudConfigurationProvider.ModelServiceName).Result;

            IClientProxy<IModelService> proxy = GetBufferedProxy(endpoint);
            IModelService clientImp = proxy.Proxy;
            return clientImp.IsServiceAliveAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Create a model
        /// </summary>
        /// <param name="sessionToken">session information</param>
        /// <param name="modelPath">model path</param>
        /// <param name="productReleaseVersion">current client software version, curRel</param>
        /// <param name="dataFormatVersion">current client data format version, curDat</param>
        /// <param name="permissionsFormatVersion">current client permission source version, curPerm</param>
        /// <param name="modelProp">Model instance properties</param>
        /// <returns>Identity of the model newly created</returns>
        public ModelIdentity CreateModel(ServiceModelSessionToken sessionToken, string modelPath,
            ProductReleaseVersion productReleaseVersion, DataFormatVersion dataFormatVersion,
            PermissionsFormatVersion permissionsFormatVersion, ModelProperties modelProp)
        {
            ModelIdentity modelIdentity;

            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(sessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            IClientProxy<IModelService> proxy = GetBufferedProxy(endpoint);
            IModelService clientImp = proxy.Proxy;
            // ModelProperties.None selects the service overload without a properties argument. Any
            // other value is forwarded through the longer overload.
            if (modelProp == ModelProperties.None)
            {
                modelIdentity = clientImp.CreateModelAsync(sessionToken, modelPath, productReleaseVersion, dataFormatVersion, permissionsFormatVersion).GetAwaiter().GetResult();
            }
            else
            {
                modelIdentity = clientImp.CreateModelAsync(sessionToken, modelPath, productReleaseVersion, dataFormatVersion, permissionsFormatVersion, modelProp).GetAwaiter().GetResult();
            }
            return modelIdentity;
        }

        /// <summary>
        /// Start to save a model.
        /// Caller must has a write access to the model, otherwise, an exception is thrown.
        /// <param name="sessionToken">input from the caller</param>
        /// <param name="targetVersion">if the model doesn't exist, otherwsie, must be equal to LatestVersion() + 1</param>
        /// <param name="bFirstPassForCreateNewCentral">since we distinguash the first pass own save and the second save own and publish for create new central</param>
        /// <returns>session of model accessing</returns>
        public ModelDataAccessToken BeginSave(ServiceModelSessionToken sessionToken, VersionNumber targetVersion, bool bFirstPassForCreateNewCentral)
        {
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(sessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            // Packs the session token, target version and first-pass flag into one request message
            // for the streamed save contract.
            var requestMessage = new SaveRequestMessage();
            requestMessage.SessionToken = sessionToken;
            requestMessage.TargetVersion = targetVersion;
            requestMessage.FirstPassForCreateNewCentral = bFirstPassForCreateNewCentral;

            // Saves go through a streamed proxy, not the buffered one used by the query methods.
            IClientProxy<IModelService> proxy = GetStreamedProxy(endpoint);
            var clientImp = proxy.Proxy;
            BeginSaveResponseMessage responseMessage = clientImp.BeginSaveAsync(requestMessage).GetAwaiter().GetResult();
            // This token identifies the open save session on the service and is the
            // dataAccessToken that CommitSave expects.
            return responseMessage.DataAccessToken;
        }

        /// <summary>
        /// Commit the save
        /// Caller must has a write access to the model, otherwise, an exception is thrown. Otherwise users may accidentally working on different model versions.
        /// </summary>
        /// <param name="sessionToken">input from the caller</param>
        /// <param name="dataAccessToken">output from the previous call to BeginSave(), used to identify the ModelDataAccessSession object in the preivous call</param>
        /// <param name="targetVersion">targetVersion used in BeginSave()</param>
        /// <param name="info">comment/etc</param>
        /// <param name="latestEpisodeGUID">latest episode id that has been/will be written</param>
        /// <param name="bFirstPassForCreateNewCentral">since we distinguash the first pass own save and the second save own and publish for create new central</param>
        /// <returns>the identity of the saved model</returns>
        public ModelIdentity CommitSave(ServiceModelSessionToken sessionToken, ModelDataAccessToken dataAccessToken,
            VersionNumber targetVersion, CommitWriteDataInfo info, EpisodeGuid latestEpisodeGUID, bool bFirstPassForCreateNewCentral)
        {
            // Comment, folder id and model name are read from info, so info must not be null.
            // Whether this is the first pass of creating a new central is sent again here, just as
            // in BeginSave.
            var saveReqMsg = new CommitSaveRequestMessage
            {
                // base class properties
                SessionToken = sessionToken,
                TargetVersion = targetVersion,

                // properties added by CommitSave
                Comment = info.Comment,
                FolderId = info.FolderId,
                ModelName = info.ModelName,
                LatestEpisodeGuid = latestEpisodeGUID,
                DataAccessToken = dataAccessToken,
                FirstPassForCreateNewCentral = bFirstPassForCreateNewCentral
            };

            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(sessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            IClientProxy<IModelService> proxy = GetStreamedProxy(endpoint);
            var clientImp = proxy.Proxy;
            CommitSaveResponseMessage responseMessage = clientImp.CommitSaveAsync(saveReqMsg).GetAwaiter().GetResult();
            return responseMessage.ModelIdentity;
        }

        /// <summary>
        /// Returns the data format version stored with the central model, as reported by the
        /// service, so the caller can compare it with its own.
        /// </summary>
        public DataFormatVersion ModelDataFormatVersion(ServiceModelSessionToken sessionToken)
        {
            DataFormatVersion dataFormatVersion;
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(sessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            IClientProxy<IModelService> proxy = GetBufferedProxy(endpoint);
            IModelService clientImp = proxy.Proxy;
            dataFormatVersion = clientImp.ModelDataFormatVersionAsync(sessionToken).GetAwaiter().GetResult();
            return dataFormatVersion;
        }
        public DataFormatVersion ModelDataFormatVersion(ServiceModelSessionToken sessionToken,string localServer)
        {
            var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(sessionToken.ModelLocation.Region, _cloudConfigurationProvider.ModelServiceName).Result;

            IClientProxy<IModelService> proxy = GetBufferedProxy(endpoint);
            IModelService clientImp = proxy.Proxy;
            return clientImp.ModelDataFormatVersionAsync(sessionToken).GetAwaiter().GetResult();
        }

        #endregion

        /// <summary>
        /// Copies host, path and scheme from the fragment. For example, a fragment with scheme
        /// https, some host and no port leaves Port at the EndpointElement default, because Port is
        /// assigned only when uriFragment.Port has a value.
        /// </summary>
        internal static Autodesk.C4R.Model.Common.ClientServer.Proxy.Configurations.EndpointElement ConvertUriFragmentToEndpointElement(Autodesk.Http.UriFragment uriFragment)
        {
            var endpoint = new Autodesk.C4R.Model.Common.ClientServer.Proxy.Configurations.EndpointElement
            {
                Host = uriFragment.Host,
                Path = uriFragment.Path,
                Scheme = uriFragment.Scheme,
            };
            if (uriFragment.Port.HasValue)
                endpoint.Port = uriFragment.Port.Value;

            return endpoint;
        }

        /// <summary>
        /// Shorthand for the overload with useCache set to true, so the provider may hand back a
        /// cached proxy.
        /// </summary>
        static IClientProxy<IModelService> GetStreamedProxy(Autodesk.Http.UriFragment endpoint)
        {
            return GetStreamedProxy(endpoint, true);
        }

        static IClientProxy<IModelService> GetStreamedProxy(Autodesk.Http.UriFragment endpoint, bool useCache)
        {
            // Each proxy request first refreshes the static AuthHeaderInserter with the current
            // OAuth2 header and ID token from single sign-on. This state is shared by the whole
            // process, so it always holds the tokens fetched by the most recent proxy request.
            AuthHeaderInserter.OAuthHeader = Autodesk.Revit.DB.Collaborate.ManageSSO.getOAuth2Header();
            AuthHeaderInserter.IdToken = Autodesk.Revit.DB.Collaborate.ManageSSO.getIdToken();
            
            // The endpoint is converted to the configuration form that the ProxyProvider singleton
            // expects, and useCache is passed through unchanged.
            return ProxyProvider.Instance.GetStreamedProxy<IModelService>(ConvertUriFragmentToEndpointElement(endpoint), useCache);
        }

        static IClientProxy<IModelService> GetBufferedProxy(Autodesk.Http.UriFragment endpoint)
        {
            return GetBufferedProxy(endpoint, true);
        }

        /// <summary>
        /// Works the same way as the streamed variant, but returns a buffered proxy for
        /// request/response calls.
        /// </summary>
        static IClientProxy<IModelService> GetBufferedProxy(Autodesk.Http.UriFragment endpoint, bool useCache)
        {
            AuthHeaderInserter.OAuthHeader = Autodesk.Revit.DB.Collaborate.ManageSSO.getOAuth2Header();
            AuthHeaderInserter.IdToken = Autodesk.Revit.DB.Collaborate.ManageSSO.getIdToken();
            
            return ProxyProvider.Instance.GetBufferedProxy<IModelService>(ConvertUriFragmentToEndpointElement(endpoint), useCache);
        }
    }
}

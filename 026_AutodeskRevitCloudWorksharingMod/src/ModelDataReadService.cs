/*
 * Reads cloud worksharing model data for a local document by wrapping the model service, data
 * storage and regional model data clients. Most methods build a fresh ModelServiceClient for each
 * call, and each passes a session token generated from the document's metadata and the user and
 * product providers held by the base class. The inherited AutoMapper instance converts values
 * between this assembly's data contracts and the RS.Common client-server contracts in both
 * directions. The resources and access token returned by BeginReadData feed
 * CreateResourceDownloadHelper and the first ReadData overload, and the same token is passed to
 * EndReadData. GetModelStates goes to a regional model data client instead, and ModelExists uses a
 * data storage client that is built once in the constructor.
 */
using Autodesk.C4R.Model.Client;
using Autodesk.C4R.Model.Client.DataContracts;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.CloudWorksharing.ModelData.DataContracts;
using Autodesk.Revit.CloudWorksharing.ModelData.ModelService;
using Autodesk.Revit.CloudWorksharing.ModelData.PacCache;
using Autodesk.Revit.CloudWorksharing.ModelData.Retries;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using System;
using System.Collections.Generic;
using System.Linq;
using ModelDataResourceInfo = Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ModelDataResourceInfo;
using ModelDataResourceMetadata = Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ModelDataResourceMetadata;
using ModelDataAccessToken = Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ModelDataAccessToken;
using ReadDataOption = Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ReadDataOption;
using AutoMapper;
using SignedUriHelper = Autodesk.Revit.CloudWorksharing.ModelData.ModelService.SignedUriHelper;

namespace Autodesk.Revit.CloudWorksharing.ModelData
{
    /// <summary>
    /// The implementations of the IModelDataReadService interface.
    /// </summary>
    public class ModelDataReadService : ModelServiceBase, IModelDataReadService
    {
        /// <summary>
        /// Shared with every ModelServiceClient and with the data storage client.
        /// </summary>
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;
        /// <summary>
        /// Supplies the regional IModelDataClient used by GetModelStates.
        /// </summary>
        private readonly ICloudWorksharingClientProvider<IModelDataClient> _modelDataClientProvider;
        private readonly IPacCacheService _pacCacheService;

        /// <summary>
        /// Built once and reused by every ModelExists call, unlike the model service clients, which
        /// are created for each call.
        /// </summary>
        private readonly DataStorageDataClient _dataStorageDataClient;

        /// <summary>
        /// Initializes a new instance of the ModelDataReadService class.
        /// </summary>
        public ModelDataReadService(ICloudConfigurationProvider cloudConfigurationProvider,
                                    ICloudWorksharingClientProvider<IModelDataClient> modelDataClientProvider,
                                    IUserInfoProvider userInfoProvider,
                                    IProductInfoProvider productInfoProvider,
                                    IPacCacheService pacCacheService) : base(userInfoProvider, productInfoProvider)
        {
            _cloudConfigurationProvider = cloudConfigurationProvider;
            _modelDataClientProvider = modelDataClientProvider;
            _pacCacheService = pacCacheService;

            // The data storage client is built from the same configuration provider and PAC cache
            // that the model service clients receive.
            _dataStorageDataClient = new DataStorageDataClient(cloudConfigurationProvider, pacCacheService);
        }

        /// <summary>
        /// Start to try to read model data.
        /// </summary>
        public (List<Tuple<ModelDataResourceInfo, ModelDataResourceMetadata>> resources,
                ModelDataAccessToken dataAccessToken,
                bool noUpdatesToApply) BeginReadData(ICentralLockedCallBackWrapper centralLockedCallBackWrapper, ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, ReadDataOption readDataOption)
        {
            // This overload takes the central-locked callback wrapper; EndReadData is the only
            // other method that passes one.
            var modelServiceClient = new ModelServiceClient(centralLockedCallBackWrapper, _pacCacheService, _cloudConfigurationProvider);
            // The client returns the access token and the canReadData flag as out values; the
            // method maps the token and returns it with the flag as the second and third tuple
            // elements.
            var result = modelServiceClient.BeginReadData(
                localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider),
                localDocumentMetadataAccessor.GenerateModelVersion(),
                out Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess.ModelDataAccessToken dataAccessToken,
                out bool canReadData,
                _mapper.Map<Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess.ReadDataOption>(readDataOption));

            // Do mapping here
            return (result.Select(x =>
                           new Tuple<ModelDataResourceInfo, ModelDataResourceMetadata>(_mapper.Map<Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ModelDataResourceInfo>(x.Item1, opts =>
                               opts.AfterMap((obj, info) =>
                               {
                                   // The third item of each result tuple is copied into
                                   // VersionEpisodeGuid after mapping. ReadData later passes
                                   // resourceInfoToRead.VersionEpisodeGuid to the client as a
                                   // separate argument, so this is how the episode GUID reaches
                                   // that call.
                                   info.VersionEpisodeGuid = x.Item3;
                               })),
                                                       _mapper.Map<Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ModelDataResourceMetadata>(x.Item2))).ToList(),
                   _mapper.Map<Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ModelDataAccessToken>(dataAccessToken),
                   canReadData);
        }

        /// <summary>
        /// Create the resource download helper.
        /// </summary>
        public IResourceDownloadHelper CreateResourceDownloadHelper(List<Tuple<ModelDataResourceInfo, ModelDataResourceMetadata>> resources, ModelDataAccessToken dataAccessToken)
        {
            // The resource pairs and the token are mapped back to RS.Common contracts and passed
            // to the concrete SignedUriHelper.ResourceDownloadHelper. The return type is the
            // interface, but the object is this concrete type.
            return new SignedUriHelper.ResourceDownloadHelper(_cloudConfigurationProvider, resources.Select(x =>
                new System.Collections.Generic.KeyValuePair<Autodesk.Revit.RS.Common.ClientServer.DataContract.Model.ModelDataResourceInfo,
                                                            Autodesk.Revit.RS.Common.ClientServer.DataContract.Model.ModelDataResourceMetadata>(
                                    _mapper.Map<Autodesk.Revit.RS.Common.ClientServer.DataContract.Model.ModelDataResourceInfo>(x.Item1),
                                    _mapper.Map<Autodesk.Revit.RS.Common.ClientServer.DataContract.Model.ModelDataResourceMetadata>(x.Item2))).ToList(),
                                _mapper.Map<Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess.ModelDataAccessToken>(dataAccessToken));
        }

        /// <summary>
        /// Read data with given resource id and data access path.
        /// </summary>
        public void ReadData(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, ModelDataAccessToken dataAccessToken, ModelDataResourceInfo resourceInfoToRead, string strLocalDataFile, IResourceDownloadHelper resourceDownloadHelper)
        {
            // This client is built without the callback wrapper.
            var modelServiceClient = new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider);
            // The helper is cast with "as", so a helper from CreateResourceDownloadHelper passes
            // through as is, while any other IResourceDownloadHelper implementation arrives at the
            // client as null. The episode GUID set during BeginReadData's mapping goes in as its
            // own argument.
            modelServiceClient.ReadData(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider),
                _mapper.Map<Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess.ModelDataAccessToken>(dataAccessToken),
                _mapper.Map<Autodesk.Revit.RS.Common.ClientServer.DataContract.Model.ModelDataResourceInfo>(resourceInfoToRead),
                resourceInfoToRead.VersionEpisodeGuid,
                strLocalDataFile,
                resourceDownloadHelper as SignedUriHelper.ResourceDownloadHelper);
        }

        /// <summary>
        /// Read resource with a signed uri.
        /// </summary>
        public void ReadData(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, string resourceFileName, Guid latestEpisodeGuid, Uri signedUri, string localDataFile)
        {
            // This overload needs no access token or mapping; it passes the file name, episode
            // GUID and signed URI straight to the client.
            var modelServiceClient = new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider);
            modelServiceClient.ReadData(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider),
                resourceFileName,
                latestEpisodeGuid,
                signedUri,
                localDataFile);
        }

        /// <summary>
        /// End read data with given data access path.
        /// </summary>
        public void EndReadData(ICentralLockedCallBackWrapper centralLockedCallBackWrapper, ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, ModelDataAccessToken dataAccessToken, Guid clientModelId)
        {
            // Built with the callback wrapper, as in BeginReadData, and given the token mapped
            // back to the RS.Common contract along with the caller's client model id.
            var modelServiceClient = new ModelServiceClient(centralLockedCallBackWrapper, _pacCacheService, _cloudConfigurationProvider);
            modelServiceClient.EndReadData(
                localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider),
                _mapper.Map<Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess.ModelDataAccessToken>(dataAccessToken),
                clientModelId);
        }

        /// <summary>
        /// Register client model id.
        /// </summary>
        public void RegisterClientModelId(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, Guid clientModelId)
        {
            // Only the session token and the client model id are sent.
            var modelServiceClient = new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider);
            modelServiceClient.RegisterClientModelId(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider), clientModelId);
        }

        /// <summary>
        /// Get model states
        /// </summary>
        public Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ModelStates GetModelStates(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor)
        {
            // The client is chosen by the document's region.
            IModelDataClient regionalClient = _modelDataClientProvider.GetClient(localDocumentMetadataAccessor.Region);

            // The request is filled from the local document's project, central and local model
            // GUIDs, latest version number and latest episode GUID, plus this machine's name.
            // GetAwaiter().GetResult() blocks until the async call completes and rethrows a
            // failure as the original exception, not wrapped in an AggregateException.
            var response = regionalClient.GetModelStatesAsync(
                new ModelBasedRequest
                {
                    ProjectGuid = localDocumentMetadataAccessor.ProjectGuid,
                    ModelGuid = localDocumentMetadataAccessor.CentralModelGuid,
                    ClientModelGuid = localDocumentMetadataAccessor.LocalModelGuid,
                    LocalMachineName = System.Environment.MachineName,
                    LocalModelVersion = localDocumentMetadataAccessor.LatestVersionNumber,
                    LatestEpisodeGuid = localDocumentMetadataAccessor.LatestEpisodeGuid
                })
                .GetAwaiter()
                .GetResult();

            // The service response is mapped to this assembly's ModelStates contract.
            return _mapper.Map<Autodesk.Revit.CloudWorksharing.ModelData.DataContracts.ModelStates>(response);
        }

        /// <summary>
        /// Whether the central is up to date with the local model.
        /// </summary>
        public bool IsUpToDate(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor)
        {
            // The session token and the local model version from GenerateModelVersion are both
            // sent, and the result comes from the model service client.
            var modelServiceClient = new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider);
            return modelServiceClient.IsUpToDate(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider), localDocumentMetadataAccessor.GenerateModelVersion());
        }

        /// <summary>
        /// Whether the model still exists.
        /// </summary>
        public bool ModelExists(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor)
        {
            // The check goes through the shared data storage client rather than a new
            // ModelServiceClient.
            return _dataStorageDataClient.ModelExists(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider));
        }
    }
}

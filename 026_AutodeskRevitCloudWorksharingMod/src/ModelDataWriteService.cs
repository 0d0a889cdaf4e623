/*
 * Passes a local document's write requests to two remote clients and converts data between local
 * contracts and client/server contracts with the inherited mapper. A new model service client is
 * built on each call for the incremental write steps: begin, preemptive-commit check, credentials,
 * upload task, commit, abort and sync. A single data-storage client, built once in the
 * constructor, handles model creation and the begin/upload/commit save steps. Every call first
 * builds a fresh session token from the document metadata plus the base class's user and product
 * info. The access token returned by BeginWriteData or BeginSave is what the matching upload,
 * commit or abort calls take back.
 */
using Autodesk.Revit.CloudWorksharing.ModelData.DataContracts;
using Autodesk.Revit.CloudWorksharing.ModelData.ModelService;
using Autodesk.Revit.CloudWorksharing.ModelData.PacCache;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.CloudWorksharing.ModelData;
using Autodesk.Revit.CloudConfiguration;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Revit.CloudWorksharing.ModelData
{
    /// <summary>
    /// Service for write model contracts
    /// </summary>
    internal class ModelDataWriteService : ModelServiceBase, IModelDataWriteService
    {
        #region Members
        /// <summary>
        /// Kept so that every per-call model service client gets the same configuration and cache
        /// as the data-storage client.
        /// </summary>
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;
        private readonly IPacCacheService _pacCacheService;

        /// <summary>
        /// Built once and reused by every create/save method, unlike the model service client,
        /// which is rebuilt on each call.
        /// </summary>
        private readonly DataStorageDataClient _dataStorageDataClient;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ModelDataWriteService(ICloudConfigurationProvider cloudConfigurationProvider, IUserInfoProvider userInfoProvider, 
            IProductInfoProvider productInfoProvider, IPacCacheService pacCacheService) :
            base(userInfoProvider, productInfoProvider)
        {
            _cloudConfigurationProvider = cloudConfigurationProvider;
            _pacCacheService = pacCacheService;

            // The data-storage client gets the same cache instance held in _pacCacheService, so
            // both clients work on one cache.
            _dataStorageDataClient = new DataStorageDataClient(cloudConfigurationProvider, _pacCacheService);
        }

        #region IModelDataWriteService

        /// <inheritdoc />
        public ModelDataAccessToken BeginWriteData(ICentralLockedCallBackWrapper centralLockedCallBackWrapper, ILocalDocumentMetadataAccessor localDocumentMetadataAccessor,
            int targetVersion)
        {
            // Only this method and CommitWriteData pass the central-locked callback wrapper to the
            // client; the other write calls use the two-argument constructor without it.
            var service = new ModelServiceClient(centralLockedCallBackWrapper, _pacCacheService, _cloudConfigurationProvider);

            // The local document's current model version is sent along with the requested target;
            // for example, targetVersion 7 becomes VersionNumber(7).
            var result = service.BeginWriteData(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider),
                localDocumentMetadataAccessor.GenerateModelVersion(), new VersionNumber(targetVersion));

            // The service token is mapped back to the local contract, so callers hold the form
            // that the later methods expect and map out again.
            return _mapper.Map<DataContracts.ModelDataAccessToken>(result);
        }

        /// <inheritdoc />
        public bool CheckForPreemptiveCommit(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, ModelDataAccessToken mdaToken)
        {
            var service = new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider);

            // The local token is mapped to the model-access contract, and the service's bool is
            // returned unchanged.
            return service.CheckForPreemptiveCommit(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider),
                _mapper.Map<Revit.RS.Common.ClientServer.DataContract.ModelAccess.ModelDataAccessToken>(mdaToken));
        }

        /// <inheritdoc />
        public DataWritingCredentials GetWriteDataCredentials(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor)
        {
            var service = new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider);

            var result = service.GetWriteDataCredentials(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider));

            return _mapper.Map<DataContracts.DataWritingCredentials>(result);
        }

        /// <inheritdoc />
        public Task GetWriteDataTask(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor,DataContracts.DataWritingCredentials credentials, DataContracts.ModelDataResource resource,
            string localFileName, CancellationTokenSource cts)
        {
            var service = new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider);
            var mappedResource = _mapper.Map<Revit.RS.Common.ClientServer.DataContract.Model.ModelDataResource>(resource);
            // The write record pairs the mapped server resource with the path of the local file
            // that holds its data.
            var writeRecord = new WriteDataRecord(mappedResource, localFileName);

            // The credentials are usually the ones GetWriteDataCredentials returned, mapped back
            // to the model-access contract.
            var mappedCredentials = _mapper.Map<Revit.RS.Common.ClientServer.DataContract.ModelAccess.DataWritingCredentials>(credentials);

            // The service's task is returned unawaited, so the upload's failures and cancellation
            // show up on that task; cts is passed through so the caller can cancel it.
            return service.GetWriteDataTask(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider),
                mappedCredentials, writeRecord, cts);
        }

        /// <inheritdoc />
        public Guid CommitWriteData(ICentralLockedCallBackWrapper centralLockedCallBackWrapper, ILocalDocumentMetadataAccessor localDocumentMetadataAccessor,
            ModelDataAccessToken mdaToken, IList<DataContracts.ModelDataResource> resources, int newModelVersion, Guid newEpisodeGuid, bool enableCloudWorksharing,
            string folderId, string modelName, string comment)
        {
            var service = new ModelServiceClient(centralLockedCallBackWrapper, _pacCacheService, _cloudConfigurationProvider);
            // The new version combines three values: the version number, the new episode GUID and
            // the document's LocalModelGuid, which is taken from the metadata rather than from a
            // parameter.
            var result = service.CommitWriteData(
                localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider),
                _mapper.Map<Revit.RS.Common.ClientServer.DataContract.ModelAccess.ModelDataAccessToken>(mdaToken),
                new ModelVersion(
                    new VersionNumber(newModelVersion),
                    new ModelHistoryCheckInfo(
                        new EpisodeGuid(new GUIDValue(newEpisodeGuid)),
                        new GUIDValue(localDocumentMetadataAccessor.LocalModelGuid))),
                new CommitWriteDataInfo()
                {
                    FolderId = folderId,
                    ModelName = modelName,
                    Comment = comment
                },
                _mapper.Map<List<Revit.RS.Common.ClientServer.DataContract.Model.ModelDataResource>>(resources),
                enableCloudWorksharing);
            // Only the GUID inside the result's identity is returned; nothing else in the commit
            // result reaches the caller.
            return result.IdentityGUID.GUID;
        }

        /// <inheritdoc />
        public void AbortWriteData(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, ModelDataAccessToken dataAccessToken)
        {
            var service = new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider);

            // Nothing is returned, so a failure to abort can reach the caller only as an exception
            // from the client.
            service.AbortWriteData(
                localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider),
                _mapper.Map<Revit.RS.Common.ClientServer.DataContract.ModelAccess.ModelDataAccessToken>(dataAccessToken));
        }

        /// <inheritdoc />
        public Task StartSyncWithCentralAsync(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor)
        {
            var service = new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider);

            // The current model version is sent as in BeginWriteData; the returned task is not
            // awaited here.
            return service.StartSyncWithCentralAsync(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider), localDocumentMetadataAccessor.GenerateModelVersion());
        }
        #endregion // IModelDataWriteService

        #region Create / Save Contracts

        /// <inheritdoc />
        public Guid CreateModel(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, bool toCreateSingleUserModel)
        {
            // The second argument is an empty string, and the release, data-format and
            // permissions-format versions are fixed values. Only the flag varies: true asks for a
            // SingleUser model and false for Normal.
            var result = _dataStorageDataClient.CreateModel(
                localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider),
                string.Empty, Revit.RS.Common.ClientServer.DataContract.Model.ProductReleaseVersion.Release2018,
                Revit.RS.Common.ClientServer.DataContract.Model.DataFormatVersion.DataFormat2017,
                Revit.RS.Common.ClientServer.DataContract.Model.PermissionsFormatVersion.PermissionsFormat2016,
                toCreateSingleUserModel ? Revit.RS.Common.ClientServer.DataContract.Model.ModelProperties.SingleUser : Revit.RS.Common.ClientServer.DataContract.Model.ModelProperties.Normal
                );
            // Only the new model's identity GUID is returned, as in both commit methods.
            return result.IdentityGUID.GUID;
        }

        /// <inheritdoc />
        public DataContracts.ModelDataAccessToken BeginSave(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, int targetVersion, bool bFirstPassForCreateNewCentral)
        {
            // bFirstPassForCreateNewCentral is passed through unchanged; the same flag goes to
            // CommitSave.
            var result = _dataStorageDataClient.BeginSave(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider), new VersionNumber(targetVersion), bFirstPassForCreateNewCentral);

            // The result is mapped to the local token, which UploadFile and CommitSave then take
            // back.
            return _mapper.Map<DataContracts.ModelDataAccessToken>(result);
        }

        /// <inheritdoc />
        public bool UploadFile(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, ModelDataAccessToken dataAccessToken, string strLocalSrcFile, string strServerDestFile)
        {
            // The client's bool is returned unchanged; this method neither retries nor checks the
            // file paths.
            return _dataStorageDataClient.UploadFile(
                localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider),
                _mapper.Map<Revit.RS.Common.ClientServer.DataContract.ModelAccess.ModelDataAccessToken>(dataAccessToken), strLocalSrcFile, strServerDestFile
                );
        }

        /// <inheritdoc />
        public Guid CommitSave(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, ModelDataAccessToken modelDataAccessToken, int targetVersion,
            Guid latestEpisodeGUID, string folderId, string modelName, string comment, bool bFirstPassForCreateNewCentral)
        {
            // Unlike CommitWriteData, this commit takes only a target version and the latest
            // episode GUID, with no local model GUID.
            var result = _dataStorageDataClient.CommitSave(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider),
                _mapper.Map<Revit.RS.Common.ClientServer.DataContract.ModelAccess.ModelDataAccessToken>(modelDataAccessToken),
                new VersionNumber(targetVersion),
                new CommitWriteDataInfo()
                {
                    FolderId = folderId,
                    ModelName = modelName,
                    Comment = comment
                }, new EpisodeGuid(new GUIDValue(latestEpisodeGUID)), bFirstPassForCreateNewCentral);
            // Returns the identity GUID from the save result.
            return result.IdentityGUID.GUID;
        }

        #endregion
    }
}

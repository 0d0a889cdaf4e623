/*
 * Declares reading a central model as a session. BeginReadData returns the resource list with its
 * metadata, an access token and a flag that says nothing needs applying. Each resource is then
 * fetched with ReadData, through a helper built by CreateResourceDownloadHelper from that list and
 * token, and EndReadData closes the session with the same token. Every method locates the model
 * through the local document metadata accessor.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.CloudWorksharing.ModelData.DataContracts;

namespace Autodesk.Revit.CloudWorksharing.ModelData
{
    public interface IModelDataReadService
    {
        (List<Tuple<ModelDataResourceInfo, ModelDataResourceMetadata>> resources, ModelDataAccessToken dataAccessToken, bool noUpdatesToApply) BeginReadData(
            ICentralLockedCallBackWrapper centralLockedCallBackWrapper,
            ILocalDocumentMetadataAccessor localDocumentMetadataAccessor,
            ReadDataOption readDataOption);

        IResourceDownloadHelper CreateResourceDownloadHelper(
            List<Tuple<ModelDataResourceInfo, ModelDataResourceMetadata>> resources,
            ModelDataAccessToken dataAccessToken);

        void ReadData(
            ILocalDocumentMetadataAccessor localDocumentMetadataAccessor,
            ModelDataAccessToken dataAccessToken,
            ModelDataResourceInfo resourceInfoToRead,
            string strLocalDataFile,
            IResourceDownloadHelper resourceDownloadHelper);

        /// <summary>
        /// This overload fetches one named file from a signed URI, with no access token or download
        /// helper involved.
        /// </summary>
        void ReadData(
            ILocalDocumentMetadataAccessor localDocumentMetadataAccessor,
            string resourceFileName,
            Guid latestEpisodeGuid,
            Uri signedUri,
            string localDataFile);

        /// <summary>
        /// Takes the token issued by BeginReadData, together with a client model id of the same
        /// kind that RegisterClientModelId accepts on its own.
        /// </summary>
        void EndReadData(
            ICentralLockedCallBackWrapper centralLockedCallBackWrapper,
            ILocalDocumentMetadataAccessor localDocumentMetadataAccessor,
            ModelDataAccessToken dataAccessToken,
            Guid clientModelId);

        void RegisterClientModelId(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, Guid clientModelId);

        bool IsUpToDate(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor);

        ModelStates GetModelStates(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor);

        bool ModelExists(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor);
    }
}

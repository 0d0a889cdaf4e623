/*
 * Declares two write sequences to the central model. In the sync path, BeginWriteData returns a
 * token, and each resource is uploaded as a task using credentials from GetWriteDataCredentials.
 * That path ends with CommitWriteData, which returns a GUID, or with AbortWriteData. In the save
 * path, BeginSave is followed by UploadFile per file and then CommitSave, with a flag for the
 * first pass of creating a new central. CreateModel and StartSyncWithCentralAsync stand outside
 * these sequences.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Revit.CloudWorksharing.ModelData.DataContracts;

namespace Autodesk.Revit.CloudWorksharing.ModelData
{
    public interface IModelDataWriteService
    {
        ModelDataAccessToken BeginWriteData(
            ICentralLockedCallBackWrapper centralLockedCallBackWrapper,
            ILocalDocumentMetadataAccessor localDocumentMetadataAccessor,
            int targetVersion);

        /// <summary>
        /// Returns one task per resource upload. The CancellationTokenSource comes from the caller,
        /// who can cancel pending uploads through it.
        /// </summary>
        Task GetWriteDataTask(
            ILocalDocumentMetadataAccessor localDocumentMetadataAccessor,
            DataWritingCredentials credentials,
            ModelDataResource resource,
            string localFileName,
            CancellationTokenSource cts);

        DataWritingCredentials GetWriteDataCredentials(
            ILocalDocumentMetadataAccessor localDocumentMetadataAccessor);

        bool CheckForPreemptiveCommit(
            ILocalDocumentMetadataAccessor localDocumentMetadataAccessor,
            ModelDataAccessToken mdaToken);

        /// <summary>
        /// Receives the token from BeginWriteData and the resource list, each resource with its own
        /// write action. It also takes the new version number and episode GUID, plus the folder,
        /// model name and comment to record.
        /// </summary>
        Guid CommitWriteData(
            ICentralLockedCallBackWrapper centralLockedCallBackWrapper,
            ILocalDocumentMetadataAccessor localDocumentMetadataAccessor,
            ModelDataAccessToken mdaToken,
            IList<ModelDataResource> resources,
            int newModelVersion,
            Guid newEpisodeGuid,
            bool enableCloudWorksharing,
            string folderId,
            string modelName,
            string comment);

        void AbortWriteData(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, ModelDataAccessToken dataAccessToken);

        Task StartSyncWithCentralAsync(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor);

        Guid CreateModel(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, bool toCreateSingleUserModel);

        /// <summary>
        /// The target version and first-pass flag given here appear again on CommitSave, which
        /// closes the save begun with the returned token.
        /// </summary>
        ModelDataAccessToken BeginSave(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, int targetVersion, bool bFirstPassForCreateNewCentral);

        bool UploadFile(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, ModelDataAccessToken dataAccessToken, string strLocalSrcFile, string strServerDestFile);

        Guid CommitSave(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor,
            ModelDataAccessToken modelDataAccessToken,
            int targetVersion,
            Guid latestEpisodeGUID,
            string folderId,
            string modelName,
            string comment,
            bool bFirstPassForCreateNewCentral);
    }
}

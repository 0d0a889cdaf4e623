// Stand-in for the cloud model server's client-server library: the model service's contract: reads and writes of a model's data, saves, single-user sessions and
// the model's state, as the model data services call it through a proxy.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using Autodesk.C4R.Model.Common.ClientServer.DataContract.Message;
using Autodesk.C4R.Model.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Message;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.TransactionalSafety;

namespace Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Model
{
    /// <summary>
    /// Every operation returns a Task. Called through ProxyProvider's proxy, each call is posted
    /// under the method's name, or under the Name its OperationContract sets. That Name is how the
    /// second CreateModelAsync goes out as CreateModelWithProperties, which keeps the two overloads
    /// apart in the request.
    /// </summary>
    [ServiceContract]
    public interface IModelService
    {
        [OperationContract]
        Task<BeginReadDataResponseMessage> BeginReadDataAsync(BeginReadDataRequestMessage request);

        [OperationContract]
        Task<BeginReadDataResponseMessage> BeginReadDataAtVersionAsync(BeginReadDataAtVersionRequestMessage request);

        [OperationContract]
        Task<Uri> GetDataURIAsync(ServiceModelSessionToken sessionToken, ModelDataAccessToken dataAccessToken, ModelDataResourceInfo resourceInfo);

        [OperationContract]
        Task<Dictionary<string, Uri>> GetDataURIsListAsync(ServiceModelSessionToken sessionToken, ModelDataAccessToken dataAccessToken, List<ModelDataResourceInfo> resourcesInfo);

        [OperationContract]
        Task EndReadDataAsync(ServiceModelSessionToken sessionToken, ModelDataAccessToken dataAccessToken, Guid clientModelGuid);

        [OperationContract]
        Task<ModelDataAccessToken> BeginWriteDataAsync(ServiceModelSessionToken sessionToken, ModelVersion localBaseInfo, VersionNumber targetVersion);

        [OperationContract]
        Task<DataWritingCredentials> GetDataWritingCredentialsAsync(ServiceModelSessionToken sessionToken, ModelDataAccessToken dataAccessToken, ModelDataResourceId resourceId,
            string resourceFileName, long resourceSize, ModelDataResourceWriteAction writeAction);

        [OperationContract]
        Task<DataWritingCredentials> GetWriteDataCredentialsAsync(ServiceModelSessionToken sessionToken);

        [OperationContract]
        Task<bool> CheckForPreemptiveCommitAsync(ServiceModelSessionToken sessionToken, ModelDataAccessToken dataAccessToken);

        [OperationContract]
        Task<CommitWriteDataResponseMessage> CommitWriteDataAsync(CommitWriteDataRequestMessage request);

        [OperationContract]
        Task<CommitWriteDataResponse> CommitWriteAsync(CommitWriteDataRequest request);

        [OperationContract]
        Task AbortWriteDataAsync(AbortWriteDataRequestMessage request);

        [OperationContract]
        Task StartSyncWithCentralAsync(ServiceModelSessionToken sessionToken, ModelVersion localBaseInfo);

        [OperationContract]
        Task<string> CheckSingleUserModelSessionOwnerAsync(ServiceModelSessionToken sessionToken);

        [OperationContract]
        Task<string> InvalidateSingleUserModelSessionAsync(ServiceModelSessionToken sessionToken);

        [OperationContract]
        Task BeginSingleUserModelSessionAsync(ServiceModelSessionToken sessionToken, Guid clientModelGuid);

        [OperationContract]
        Task EndSingleUserModelSessionAsync(ServiceModelSessionToken sessionToken, Guid clientModelGuid);

        [OperationContract]
        Task<bool> IsUpToDateAsync(ServiceModelSessionToken sessionToken, ModelVersion localModelVersion);

        [OperationContract]
        Task<ModelState> GetModelStateAsync(ServiceModelSessionToken sessionToken, ModelVersion localModelVersion);

        [OperationContract]
        Task<bool> ModelExistsAsync(ServiceModelSessionToken sessionToken);

        [OperationContract]
        Task<ModelIdentity> IdentifyModelAsync(ServiceSessionToken sessionToken, string modelPath, bool usedForAccess);

        [OperationContract]
        Task<string> LocateModelAsync(ServiceModelSessionToken sessionToken);

        [OperationContract]
        Task<bool> IsServiceAliveAsync();

        [OperationContract]
        Task<ModelIdentity> CreateModelAsync(ServiceModelSessionToken sessionToken, string modelPath, ProductReleaseVersion productReleaseVersion,
            DataFormatVersion dataFormatVersion, PermissionsFormatVersion permissionsFormatVersion);

        [OperationContract(Name = "CreateModelWithProperties")]
        Task<ModelIdentity> CreateModelAsync(ServiceModelSessionToken sessionToken, string modelPath, ProductReleaseVersion productReleaseVersion,
            DataFormatVersion dataFormatVersion, PermissionsFormatVersion permissionsFormatVersion, ModelProperties modelProperties);

        [OperationContract]
        Task<BeginSaveResponseMessage> BeginSaveAsync(SaveRequestMessage request);

        [OperationContract]
        Task<CommitSaveResponseMessage> CommitSaveAsync(CommitSaveRequestMessage request);

        [OperationContract]
        Task<DataFormatVersion> ModelDataFormatVersionAsync(ServiceModelSessionToken sessionToken);
    }
}

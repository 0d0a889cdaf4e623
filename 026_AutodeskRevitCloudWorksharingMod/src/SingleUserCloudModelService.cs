/*
 * Begins, checks, ends and invalidates single-user sessions on cloud models. Each method builds a
 * new ModelServiceClient from the PAC cache service and the cloud configuration. It turns the
 * document's local metadata into a session token with the inherited user and product providers,
 * then forwards the call. Begin and end also send the local model GUID. No client is kept between
 * calls, and no retry algorithm wraps them here.
 */
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.CloudWorksharing.ModelData.PacCache;
using Autodesk.Revit.CloudWorksharing.ModelData.Shares;
using Autodesk.Revit.CloudWorksharing.ModelData.ModelService;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using ManagedServices;

namespace Autodesk.Revit.CloudWorksharing.ModelData
{
    internal class SingleUserCloudModelService : ModelServiceBase, ISingleUserCloudModelService
    {
        /// <summary>
        /// Both fields only feed the ModelServiceClient created in each method.
        /// </summary>
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;
        private readonly IPacCacheService _pacCacheService;
        public SingleUserCloudModelService(ICloudConfigurationProvider cloudConfigurationProvider, IUserInfoProvider userInfoProvider, IProductInfoProvider productInfoProvider, IPacCacheService pacCacheService)
            : base(userInfoProvider, productInfoProvider)
        {
            _cloudConfigurationProvider = cloudConfigurationProvider;
            _pacCacheService = pacCacheService;
        }

        public void BeginSingleUserModelSession(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor)
        {
            ModelServiceClient modelServiceClient = new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider);
            modelServiceClient.BeginSingleUserModelSession(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider), localDocumentMetadataAccessor.LocalModelGuid);
        }

        public string CheckSingleUserModelSessionOwner(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor)
        {
            ModelServiceClient modelServiceClient = new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider);
            // Returns the client's string result unchanged.
            return modelServiceClient.CheckSingleUserModelSessionOwner(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider));
        }

        public void EndSingleUserModelSession(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor)
        {
            ModelServiceClient modelServiceClient = new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider);
            // A token is generated anew here rather than reused from the begin call; the same
            // local model GUID is sent.
            modelServiceClient.EndSingleUserModelSession(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider), localDocumentMetadataAccessor.LocalModelGuid);
        }

        public string InvalidateSingleUserModelSession(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor)
        {
            ModelServiceClient modelServiceClient = new ModelServiceClient(_pacCacheService, _cloudConfigurationProvider);
            return modelServiceClient.InvalidateSingleUserModelSession(localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider));
        }
    }
}

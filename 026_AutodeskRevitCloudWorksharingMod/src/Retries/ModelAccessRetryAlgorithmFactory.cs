/*
 * Builds contention-aware retry algorithms for a document. The stored user and product providers
 * turn the document's local metadata into a service session token, which seeds a new
 * ModelAccessContentionRetryAlgo.
 */
using Autodesk.Revit.CloudWorksharing.ModelData;
using Autodesk.Revit.CloudWorksharing.ModelData.ModelService;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.Revit.CloudWorksharing.ModelData.Retries
{
    public class ModelAccessRetryAlgorithmFactory : IModelAccessRetryAlgorithmFactory
    {
        private readonly IUserInfoProvider _userInfoProvider;
        private readonly IProductInfoProvider _productInfoProvider;
        public ModelAccessRetryAlgorithmFactory(IUserInfoProvider userInfoProvider, IProductInfoProvider productInfoProvider)
        {
            _userInfoProvider = userInfoProvider;
            _productInfoProvider = productInfoProvider;
        }

        public IModelAccessRetryAlgorithm CreateModelAccessContentionRetryAlgo(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, ICentralLockedCallBackWrapper centralLockedCallBackWrapper, string accessDescription)
        {
            ServiceModelSessionToken sessionToken = localDocumentMetadataAccessor.GenerateServiceModelSessionToken(_userInfoProvider, _productInfoProvider);
            // No base algorithm is given, so each access falls back to GeneralRetryAlgo(5) while
            // contention faults keep the operation waiting.
            return new ModelAccessContentionRetryAlgo(sessionToken, accessDescription, centralLockedCallBackWrapper);
        }
    }
}

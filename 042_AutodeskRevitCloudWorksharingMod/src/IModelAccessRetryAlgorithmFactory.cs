/*
 * Builds a contention retry algorithm for model access. It uses the document metadata, the
 * central-locked callback wrapper and a text describing the access.
 */
using Autodesk.Revit.CloudWorksharing.Shared;

namespace Autodesk.Revit.CloudWorksharing.ModelData
{
    public interface IModelAccessRetryAlgorithmFactory
    {
        IModelAccessRetryAlgorithm CreateModelAccessContentionRetryAlgo(
            ILocalDocumentMetadataAccessor localDocumentMetadataAccessor,
            ICentralLockedCallBackWrapper centralLockedCallBackWrapper,
            string accessDescription);
    }
}

/*
 * Declares a session for a single-user cloud model, bracketed by the begin and end calls. The
 * checking and invalidating calls each return a string.
 */
namespace Autodesk.Revit.CloudWorksharing.ModelData
{
    public interface ISingleUserCloudModelService
    {
        string CheckSingleUserModelSessionOwner(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor);
        
        string InvalidateSingleUserModelSession(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor);
        
        void BeginSingleUserModelSession(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor);
        
        void EndSingleUserModelSession(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor);
    }
}

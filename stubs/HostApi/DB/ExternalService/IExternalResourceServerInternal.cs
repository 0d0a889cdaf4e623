// Stand-in for the host's API: what the host's own resource servers add: turning a model path into a reference, and the
// failures a server kept, which the host reports after a load.
namespace Autodesk.Revit.DB.ExternalService
{
    public interface IExternalResourceServerInternal
    {
        bool CanHandleModelPath(ModelPath modelPath, ExternalResourceType resourceType, bool isForFileOpen);
        ExternalResourceReference GetExternalResourceReferenceFromModelPath(ModelPath modelPath, ExternalResourceType resourceType);
        System.Collections.Generic.IEnumerable<System.Exception> GetAndClearAllExceptions();
    }
}

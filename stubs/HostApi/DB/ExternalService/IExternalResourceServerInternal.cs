// Stand-in for the host's API: what the host's own resource servers add: turning a model path into a reference.
namespace Autodesk.Revit.DB.ExternalService
{
    public interface IExternalResourceServerInternal
    {
        bool CanHandleModelPath(ModelPath modelPath, ExternalResourceType resourceType, bool isForFileOpen);
        ExternalResourceReference GetExternalResourceReferenceFromModelPath(ModelPath modelPath, ExternalResourceType resourceType);
    }
}

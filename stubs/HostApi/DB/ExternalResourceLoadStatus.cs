// Stand-in for the host's API: how the load of an external resource ended.
namespace Autodesk.Revit.DB
{
    public enum ExternalResourceLoadStatus
    {
        Uninitialized,
        Loaded,
        FailedToLoad,
        Failure,
    }
}

// Stand-in for the host's API: whether a loaded resource is still the server's current version.
namespace Autodesk.Revit.DB
{
    public enum ResourceVersionStatus
    {
        Current,
        OutOfDate,
    }
}

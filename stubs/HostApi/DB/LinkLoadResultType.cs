// Stand-in for the host's API: what loading a link (or one of its nested parts) ended with.
namespace Autodesk.Revit.DB
{
    public enum LinkLoadResultType
    {
        LinkLoaded,
        LinkLoadBadData,
        LinkLoadLocalUnloaded,
        LinkNotFound,
    }
}

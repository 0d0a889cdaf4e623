// Stand-in for the host's API: how browsing a server's external resources ended.
namespace Autodesk.Revit.UI
{
    public enum ExternalResourceUIBrowseResultType
    {
        Success,
        Error,
        Cancelled,
    }
}

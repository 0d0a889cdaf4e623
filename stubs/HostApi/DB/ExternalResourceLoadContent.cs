// Stand-in for the host's API: what a server's load of a resource hands back to the host.
namespace Autodesk.Revit.DB
{
    public class ExternalResourceLoadContent
    {
        public ExternalResourceLoadStatus LoadStatus { get; set; } = ExternalResourceLoadStatus.Uninitialized;
        public string Version { get; set; } = string.Empty;
    }
}

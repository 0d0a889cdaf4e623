// Stand-in for the maker's plant cloud client libraries: the namespace Autodesk.Plant.ProjectManager.Client.ProjectManagerUI.Helpers, which its callers import for nothing they use.
namespace Autodesk.Plant.ProjectManager.Client.ProjectManagerUI.Helpers
{
    internal static class NamespaceMarker { }
}

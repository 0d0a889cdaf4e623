// Stand-in for the maker's plant cloud client libraries: the namespace Autodesk.Plant.ProjectManager.Client.ProjectManagerUI.ViewModels, which its callers import for nothing they use.
namespace Autodesk.Plant.ProjectManager.Client.ProjectManagerUI.ViewModels
{
    internal static class NamespaceMarker { }
}

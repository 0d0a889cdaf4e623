// Stand-in for the plant cloud data library: the namespace Autodesk.ProcessPower.ProjectManager, which its callers import for nothing they use.
namespace Autodesk.ProcessPower.ProjectManager
{
    internal static class NamespaceMarker
    {
    }
}

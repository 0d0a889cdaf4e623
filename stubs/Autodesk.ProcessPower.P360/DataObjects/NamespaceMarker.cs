// Stand-in for the plant cloud data library: the namespace Autodesk.ProcessPower.DataObjects, which its callers import for nothing they use.
namespace Autodesk.ProcessPower.DataObjects
{
    internal static class NamespaceMarker
    {
    }
}

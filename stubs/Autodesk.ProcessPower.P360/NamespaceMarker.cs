// Stand-in for the plant cloud data library: the namespace Autodesk.ProcessPower.P360, which its callers import for nothing they use.
namespace Autodesk.ProcessPower.P360
{
    internal static class NamespaceMarker
    {
    }
}

// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.DotNetRoots.Units, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.DotNetRoots.Units
{
    internal static class NamespaceMarker { }
}

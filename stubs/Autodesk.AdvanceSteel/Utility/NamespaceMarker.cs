// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.Utility, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.Utility
{
    internal static class NamespaceMarker { }
}

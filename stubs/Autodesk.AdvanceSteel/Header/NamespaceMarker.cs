// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.Header, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.Header
{
    internal static class NamespaceMarker { }
}

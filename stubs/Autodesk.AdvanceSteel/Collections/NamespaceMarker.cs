// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.Collections, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.Collections
{
    internal static class NamespaceMarker { }
}

// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.Documents, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.Documents
{
    internal static class NamespaceMarker { }
}

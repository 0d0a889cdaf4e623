// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.DatabaseServices, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.DatabaseServices
{
    internal static class NamespaceMarker { }
}

// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.DetailingCore, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.DetailingCore
{
    internal static class NamespaceMarker { }
}

// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.Core, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.Core
{
    internal static class NamespaceMarker { }
}

// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.ConstructionHelper, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.ConstructionHelper
{
    internal static class NamespaceMarker { }
}

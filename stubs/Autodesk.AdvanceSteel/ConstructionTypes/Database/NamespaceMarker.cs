// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.ConstructionTypes.Database, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.ConstructionTypes.Database
{
    internal static class NamespaceMarker { }
}

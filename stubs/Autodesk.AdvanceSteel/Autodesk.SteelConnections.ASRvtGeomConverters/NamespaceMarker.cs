// Stand-in for the steel modelling libraries: the namespace Autodesk.SteelConnections.ASRvtGeomConverters, which its callers import for nothing they use.
namespace Autodesk.SteelConnections.ASRvtGeomConverters
{
    internal static class NamespaceMarker { }
}

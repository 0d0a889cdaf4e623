// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.BoltsWelds, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.BoltsWelds
{
    internal static class NamespaceMarker { }
}

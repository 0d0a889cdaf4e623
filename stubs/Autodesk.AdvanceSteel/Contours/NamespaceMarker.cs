// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.Contours, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.Contours
{
    internal static class NamespaceMarker { }
}

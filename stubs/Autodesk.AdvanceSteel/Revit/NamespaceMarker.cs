// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.Revit, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.Revit
{
    internal static class NamespaceMarker { }
}

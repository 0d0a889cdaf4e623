// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.Revit.ComponentLibrary, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.Revit.ComponentLibrary
{
    internal static class NamespaceMarker { }
}

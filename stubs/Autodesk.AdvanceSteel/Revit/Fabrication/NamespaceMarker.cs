// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.Revit.Fabrication, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.Revit.Fabrication
{
    internal static class NamespaceMarker { }
}

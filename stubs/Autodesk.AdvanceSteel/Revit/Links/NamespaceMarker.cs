// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.Revit.Links, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.Revit.Links
{
    internal static class NamespaceMarker { }
}

// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.Revit.ComponentLibrary.UserInterface, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.Revit.ComponentLibrary.UserInterface
{
    internal static class NamespaceMarker { }
}

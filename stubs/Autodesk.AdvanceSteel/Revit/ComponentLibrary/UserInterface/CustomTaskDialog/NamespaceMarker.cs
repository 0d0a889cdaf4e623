// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Revit.ComponentLibrary.UserInterface.CustomTaskDialog.NamespaceMarker, with the members its callers use.
namespace Autodesk.AdvanceSteel.Revit.ComponentLibrary.UserInterface.CustomTaskDialog
{
    /// <summary>Marks the namespace, which the callers import for types they do not use here.</summary>
    internal static class NamespaceMarker { }
}

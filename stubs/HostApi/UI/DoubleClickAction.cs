// Stand-in for the host's API: what a double click does.
namespace Autodesk.Revit.UI
{
    public enum DoubleClickAction
    {
        NoAction,
        Edit,
        RenameInPlace,
    }
}

// Stand-in for the host's API: where a dockable pane docks.
namespace Autodesk.Revit.UI
{
    public enum DockPosition
    {
        Floating,
        Left,
        Right,
        Top,
        Bottom,
        Tabbed,
    }
}

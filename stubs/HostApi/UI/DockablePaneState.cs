// Stand-in for the host's API: where a dockable pane first shows and how small it may get.
namespace Autodesk.Revit.UI
{
    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; } = DockPosition.Floating;
        public int MinimumWidth { get; set; }
        public int MinimumHeight { get; set; }
    }
}

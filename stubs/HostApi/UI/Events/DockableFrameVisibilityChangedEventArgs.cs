// Stand-in for the host's API: raised after a dockable pane was shown or hidden.
namespace Autodesk.Revit.UI.Events
{
    public class DockableFrameVisibilityChangedEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
        public DockableFrameVisibilityChangedEventArgs(DockablePaneId paneId, bool dockableFrameShown)
        {
            PaneId = paneId;
            DockableFrameShown = dockableFrameShown;
        }

        public DockablePaneId PaneId { get; }
        public bool DockableFrameShown { get; }
    }
}

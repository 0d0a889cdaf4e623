// Stand-in for the host's API: raised after a dockable pane gained or lost the keyboard focus.
namespace Autodesk.Revit.UI.Events
{
    public class DockableFrameFocusChangedEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
        public DockableFrameFocusChangedEventArgs(DockablePaneId paneId, bool focusGained)
        {
            PaneId = paneId;
            FocusGained = focusGained;
        }

        public DockablePaneId PaneId { get; }
        public bool FocusGained { get; }
    }
}

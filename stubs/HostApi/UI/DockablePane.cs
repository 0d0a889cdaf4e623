// Stand-in for the host's API: a registered dockable pane, shown or hidden by the host.
namespace Autodesk.Revit.UI
{
    public class DockablePane
    {
        private readonly UIApplication m_application;
        private readonly DockablePaneId m_id;

        internal DockablePane(UIApplication application, DockablePaneId id)
        {
            m_application = application;
            m_id = id;
        }

        public DockablePaneId Id => m_id;

        /// <summary>Whether an add-in registered a pane under the id with the running host.</summary>
        public static bool PaneIsRegistered(DockablePaneId id) => UIApplication.Running?.Panes.ContainsKey(id.Guid) == true;

        public bool IsShown() => m_application.ShownPanes.Contains(m_id.Guid);

        public void Show() => m_application.ShowDockablePane(m_id, true);

        public void Hide() => m_application.ShowDockablePane(m_id, false);
    }
}

// Stand-in for the host's API: what a dockable pane's provider hands the host (its WPF element and first state).
namespace Autodesk.Revit.UI
{
    public class DockablePaneProviderData
    {
        // Mono has no WPF: the element is kept as an object, so this class loads without it.
        private object m_frameworkElement;

        public System.Windows.FrameworkElement FrameworkElement
        {
            get => (System.Windows.FrameworkElement)m_frameworkElement;
            set => m_frameworkElement = value;
        }

        public DockablePaneState InitialState { get; set; }
        public bool VisibleByDefault { get; set; } = true;
    }
}

using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PnIDModeler.Views;

namespace RevitModelingHost
{
    /// <summary>The modeler's dockable pane: its page (made when the host first asks for it), shown, hidden and enabled.</summary>
    public class DockableWindowUtils : IDockablePaneProvider
    {
        public static readonly Guid _Id = new Guid("8F0E1B5A-2D44-4F5B-9C0B-066000000031");

        // The page is a WPF element, kept as an object so that this class loads where WPF does not.
        private object m_mainPage;

        public ESWMainPage DockableMainPage => (ESWMainPage)(m_mainPage ?? (m_mainPage = new ESWMainPage()));

        public void Register(UIControlledApplication application)
        {
            application.RegisterDockablePane(new DockablePaneId(_Id), Resources.ResourceMain.PnIDModeler, this);
        }

        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = DockableMainPage;
            data.VisibleByDefault = false;
            data.InitialState = new DockablePaneState { DockPosition = DockPosition.Right };
        }

        private static DockablePane Pane(UIApplication application) =>
            application != null && DockablePane.PaneIsRegistered(new DockablePaneId(_Id)) ? application.GetDockablePane(new DockablePaneId(_Id)) : null;

        public static bool IsDockableWindowVisible(UIApplication application) => Pane(application)?.IsShown() == true;

        public static void ShowDockableWindow(UIApplication application) => Pane(application)?.Show();

        public static void HideDockableWindow(UIApplication application) => Pane(application)?.Hide();

        /// <summary>The pane's page works on a project document only; a page not made yet has nothing to change.</summary>
        public static void EnableOrDisableBrowser(Document doc)
        {
            if (PnIDInterop.DockableMainWindow.m_mainPage != null && doc != null)
                PnIDInterop.DockableMainWindow.EnablePage(!doc.IsFamilyDocument && !doc.IsLinked);
        }

        private void EnablePage(bool enabled) => DockableMainPage.IsEnabled = enabled;
    }
}

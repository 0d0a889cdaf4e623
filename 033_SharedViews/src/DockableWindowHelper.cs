using System;
using Autodesk.Revit.UI;

namespace SharedViews
{
    /// <summary>Registers the shared views panel as a dockable pane and finds it again.</summary>
    internal class DockableWindowHelper
    {
        private const string SharedViewsPaneTitle = "Shared Views";
        internal static readonly DockablePaneId SharedViewsPaneId = new DockablePaneId(new Guid("6E4F1B2A-93C7-4D0B-8E2A-0F5C3D7A9B33"));

        /// <summary>Makes the panel, hands it to the controller and registers it with the host.</summary>
        public void register(UIControlledApplication uiApplication, SharedViewController controller)
        {
            var frame = new SharedViewsFrame(controller, uiApplication.ControlledApplication.Language, CreateButtonState.Show);
            controller.MainFrame = frame;
            uiApplication.RegisterDockablePane(SharedViewsPaneId, SharedViewsPaneTitle, frame);
        }

        /// <summary>The panel's pane; null while the host has no such pane.</summary>
        public DockablePane getSharedViewsPane(UIApplication uiApplication)
        {
            if (uiApplication == null)
            {
                return null;
            }
            try
            {
                return uiApplication.GetDockablePane(SharedViewsPaneId);
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>The panel reloads its page in the host's current theme.</summary>
        public void themeChanged(SharedViewController controller)
        {
            controller.MainFrame?.ThemeChanged();
        }
    }
}

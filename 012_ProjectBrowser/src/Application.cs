/*
 * Hosts the add-in project browser as a Revit dockable pane and routes host events to it.
 * OnStartup publishes the UI application statically, creates the frame, registers it under the
 * built-in view browser pane id, subscribes to theme and pane-visibility events, and creates one
 * document observer tied to the shared dispatcher. Theme changes repaint the frame and are
 * forwarded to observers. OnShutdown removes those subscriptions and clears the static reference.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.DockablePanes;
using System;

namespace ProjectBrowser
{
    public class Application : IExternalApplication
    {
        // Kept as an object: the pane is a WPF page, and a runtime without WPF could not load this class otherwise.
        private object browserFrame;
        private DocumentEventObserver docEventObserver;

        /// <summary>
        /// Other classes read this static to reach the running UI application, so it is null before
        /// startup and after shutdown.
        /// </summary>
        public static UIControlledApplication UIApp { get; protected set; }
        public static string Language { get; protected set; }

        public Result OnShutdown(UIControlledApplication uiApplication)
        {
            UnRegisterDocumentEventObserver(uiApplication);
            uiApplication.ThemeChanged -= ThemeChanged;
            uiApplication.DockableFrameVisibilityChanged -= DockableFrameVisibleChanged;
            UIApp = null;
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication uiApplication)
        {
            UIApp = uiApplication;
            browserFrame = new ProjectBrowserFrame(uiApplication);
            ControlledApplication application = uiApplication.ControlledApplication;
            application.ApplicationInitialized += AppInitializedHandler;
            // The pane takes the built-in view browser's Guid, the same id
            // DockableFrameVisibleChanged compares against. The cast holds because the field was
            // just assigned a ProjectBrowserFrame.
            uiApplication.RegisterDockablePane(new DockablePaneId(BuiltInDockablePanes.ViewBrowser.Guid),
                "Project Browser", (ProjectBrowserFrame)browserFrame);
            uiApplication.ThemeChanged += ThemeChanged;
            uiApplication.DockableFrameVisibilityChanged += DockableFrameVisibleChanged;
            // Reads UIApp, so it must run after UIApp is assigned above.
            Language = UserInterfaceUtility.Framework.Locale.LocaleHelper.convertLanguage(UIApp.ControlledApplication.Language.ToString());

            RegisterDocumentEventObserver(uiApplication);

            return Result.Succeeded;
        }

        private void RegisterDocumentEventObserver(UIControlledApplication application)
        {
            // Creates the observer only once, so a second call does not subscribe its handlers
            // twice.
            if (docEventObserver == null)
            {
                docEventObserver = new DocumentEventObserver(EventDispatcher.Instance);
                docEventObserver.RegisterEventHandlers(application);
            }
        }

        private void UnRegisterDocumentEventObserver(UIControlledApplication application)
        {
            // Does nothing if no observer was ever created.
            docEventObserver?.UnRegisterEventHandlers(application);
        }

        public void ThemeChanged(object sender, Autodesk.Revit.UI.Events.ThemeChangedEventArgs args)
        {
            try
            {
                UITheme theme = UIThemeManager.CurrentTheme;
                ((ProjectBrowserFrame)browserFrame).UpdateBrowserFrameBackground();
                EventDispatcher.Instance?.DispatchEvent(EventConstants.themeChanged, theme);
            }
            catch (Exception e)
            {
                // Failures are written to the journal instead of escaping the event handler.
                UIFrameworkServices.JournalService.outputComment("Failed to GetCurrentTheme: " + e.Message);
            }
        }

        private void DockableFrameVisibleChanged(object sender, Autodesk.Revit.UI.Events.DockableFrameVisibilityChangedEventArgs e)
        {
            if (!ProjectBrowserDataProvider.IsAddinPBEnable())
            {
                return;
            }

            // Refreshes only when a pane is being shown and that pane is the view browser pane;
            // hiding it or showing other panes is ignored.
            if (!e.DockableFrameShown || e.PaneId.Guid != BuiltInDockablePanes.ViewBrowser.Guid)
            {
                return;
            }
            else
            {
                ((ProjectBrowserFrame)browserFrame).Refresh();
            }
        }

        private void AppInitializedHandler(object send, ApplicationInitializedEventArgs evtArgs)
        {
            ProjectBrowserAdpAnalytics.Instance.SetApplication(UIApp);
        }
    }
}

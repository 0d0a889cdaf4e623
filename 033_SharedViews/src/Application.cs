/*
 * Makes the Shared Views add-in a Revit external application. On startup it records the Revit
 * version and registers the dockable pane through the helper, passing it the shared controller. It
 * also binds the ID_SHARED_VIEWS command so the command shows or hides that pane, and it
 * subscribes to application-initialized, view-activated and theme-changed events. The helper and
 * controller are fields created with the instance, and every handler reaches the pane and web
 * frame through them. The controller only receives a UIApplication once initialization finishes.
 * On shutdown the controller is told first, then the theme handler is detached.
 */
using System;
using System.Globalization;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;

namespace SharedViews
{
  internal class Application : IExternalApplication
  {
    /// <summary>
    /// Resolved with RevitCommandId.LookupCommandId, so the binding attaches to an existing command
    /// id.
    /// </summary>
    private const string SHARED_VIEWS_COMMAND = "ID_SHARED_VIEWS";

    #region IExternalApplication

    /// <summary>
    /// Of the handlers attached at startup, only ThemeChanged is detached here.
    /// </summary>
    Result IExternalApplication.OnShutdown(UIControlledApplication application)
    {
      m_controller.OnShutdown();

      application.ThemeChanged -= ThemeChanged;

      return Result.Succeeded;
    }

    /// <summary>
    /// Startup only has a UIControlledApplication, so work that needs a UIApplication waits for
    /// AppInitializedHandler. Before returning, the current UI culture is copied to the default for
    /// new threads, so threads created later use the same UI language.
    /// </summary>
    Result IExternalApplication.OnStartup(UIControlledApplication uiApplication)
    {
      // it should be an UIApplication but can't call it in startup as the UIApplication is not defined
      ProductionHelper.VersionNumber = uiApplication.ControlledApplication.VersionNumber;

      // Register shared views plugin DockablePanel
      m_dockableWindowHelper.register(uiApplication, m_controller);
      registerSharedViewsCommand(uiApplication);
      registeEventHandlers(uiApplication);

      // Analytic Data
      SharedViewsAdpAnalytics.Instance.SetApplication(uiApplication.ControlledApplication);

      // Globalization.  The UI localization handles the rest.
      CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture;

      return Result.Succeeded;
    }

    /// <summary>
    /// Theme changes reach the web UI only while the pane is shown. Executed pushes the theme again
    /// whenever it opens the pane, so a hidden pane still gets the current theme when it opens.
    /// Exceptions are written to the journal and not passed back to Revit.
    /// </summary>
    public void ThemeChanged(object sender, Autodesk.Revit.UI.Events.ThemeChangedEventArgs args)
    {
      try
      {
        var uiApplication = sender as UIApplication;
        var sharedViewsPane = m_dockableWindowHelper.getSharedViewsPane(uiApplication);
        if (null != sharedViewsPane && sharedViewsPane.IsShown())
        {
          // only update the theme to web UI when it's open
          m_dockableWindowHelper.themeChanged(m_controller);
        }
      }
      catch (Exception ex)
      {
        Utility.LogJournal("Shared View theme change get error: " + ex.Message);
      }
    }

    #endregion // IExternalApplication

    #region Class Fields
    /// <summary>
    /// Owns registration of the dockable pane and looks it up for every event handler.
    /// </summary>
    private DockableWindowHelper m_dockableWindowHelper = new DockableWindowHelper();
    /// <summary>
    /// Shared controller; it gets the UIApplication after initialization and exposes the MainFrame
    /// used for loading the URL.
    /// </summary>
    private SharedViewController m_controller = new SharedViewController();
    #endregion


    #region Create Command / register event handlers

    /// <summary>
    /// Executed replaces what the command does. CanExecute enables the command only while a
    /// document is active.
    /// </summary>
    private void registerSharedViewsCommand(UIControlledApplication application)
    {
      RevitCommandId commandId = RevitCommandId.LookupCommandId(SHARED_VIEWS_COMMAND);
      AddInCommandBinding commandBinding = application.CreateAddInCommandBinding(commandId);
      commandBinding.Executed += new EventHandler<Autodesk.Revit.UI.Events.ExecutedEventArgs>(Executed);
      commandBinding.CanExecute += new EventHandler<Autodesk.Revit.UI.Events.CanExecuteEventArgs>(CanExecute);
    }

    private void registeEventHandlers(UIControlledApplication uiApplication)
    {
      // application level event
      ControlledApplication app = uiApplication.ControlledApplication;
      // Subscribed here because a UIApplication can be built only after initialization, which
      // AppInitializedHandler does.
      app.ApplicationInitialized += new EventHandler<ApplicationInitializedEventArgs>(AppInitializedHandler);

      // ui application event
      uiApplication.ViewActivated += new EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs>(UiApp_ViewActivated);
      uiApplication.ThemeChanged += ThemeChanged;
    }
    #endregion

    #region Event handlers

    /// <summary>
    /// Wraps the initialized Application in a new UIApplication for the controller. If the sender
    /// is not an Application, the controller's UIApp is left unset.
    /// </summary>
    private void AppInitializedHandler(object sender, ApplicationInitializedEventArgs e)
    {
      Autodesk.Revit.ApplicationServices.Application app = sender as Autodesk.Revit.ApplicationServices.Application;

      if (app != null)
      {
        UIApplication uiApp = new UIApplication(app);
        m_controller.UIApp = uiApp;
      }
    }

    /// <summary>
    /// Returns early when there is no document or the pane is not registered. A family document
    /// hides the pane before the load check, so the URL is not loaded in that case. Otherwise the
    /// web address is loaded the first time a view activates while the pane is visible and the
    /// frame has no address yet.
    /// </summary>
    private void UiApp_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
    {
      Document doc = (e as Autodesk.Revit.DB.Events.RevitAPIPostDocEventArgs).Document;
      if (doc == null)
      {
        return;
      }

      UIApplication uiApp = sender as UIApplication;
      DockablePane pane = m_dockableWindowHelper.getSharedViewsPane(uiApp);
      if (pane == null)
        return;

      // hide pane if opened a family document
      if (doc.IsFamilyDocument)
      {
        if (pane.IsShown())
          pane.Hide();
      }

      if (!m_controller.MainFrame.IsAddressInitialized)
      {
        if (pane.IsShown())
        {
          m_controller.MainFrame.LoadSharedViewsUrl();
        }
      }
    }

    /// <summary>
    /// Enabled only when there is an active document.
    /// </summary>
    private void CanExecute(object sender, Autodesk.Revit.UI.Events.CanExecuteEventArgs e)
    {
      e.CanExecute = e.ActiveDocument != null;
    }

    /// <summary>
    /// Toggles the pane: hides it if it is shown, otherwise shows it and applies the current theme.
    /// Nothing happens when the pane is not found.
    /// </summary>
    private void Executed(object sender, Autodesk.Revit.UI.Events.ExecutedEventArgs e)
    {
      UIApplication uiApp = sender as UIApplication;

      DockablePane dockPanel = m_dockableWindowHelper.getSharedViewsPane(uiApp);
      if (dockPanel != null)
      {
        if (dockPanel.IsShown())
        {
          dockPanel.Hide();
        }
        else
        {
          dockPanel.Show();
          // update theme 
          m_dockableWindowHelper.themeChanged(m_controller);
        }
      };
    }
    #endregion
  }
}

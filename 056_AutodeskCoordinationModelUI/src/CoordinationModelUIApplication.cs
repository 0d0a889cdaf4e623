/*
 * Registers the coordination-model add-in with Revit and handles its commands and events.
 * OnStartup reads cloud and debug settings, adds CoordinationModelDataProvider to the external
 * data manager service and binds the add-local and add-docs commands, plus the older management
 * command under a debug mode. It returns Succeeded but stops early when
 * CoordinationModelDBApplication failed to start or a binding is unavailable. UI providers and
 * BIM360SnappingServer are registered later in OnApplicationInitialized. s_Error stays true until
 * OnStartup reaches its end, so a partial start leaves the commands disabled. Idling retries
 * missing cloud links, and selection changes pass whole-element ids to
 * BIM360ExternalDataTypeServer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UserInterfaceUtility.Framework.APIHandlers;

using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExternalService;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.SSONET;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Autodesk.CoordinationModelDB;
using Autodesk.CoordinationModelUI.LinksManagement;
using Autodesk.CoordinationModelUI.Properties;

namespace Autodesk.CoordinationModelUI
{
  [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
  [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
  public class CoordinationModelUIApplication : IExternalApplication
  {
    /// <summary>
    /// Set true at the start of OnStartup and cleared only on its last step, so any early return or
    /// exception leaves it true and the CanExecute handlers then report false.
    /// </summary>
    static bool s_Error = false;
    /// <summary>
    /// Kept for the static helpers WriteJournalComment and ShowElements; it is null until OnStartup
    /// runs, and both helpers check for that.
    /// </summary>
    private static UIControlledApplication s_application = null;
    /// <summary>
    /// Command names resolved with RevitCommandId.LookupCommandId; s_commandId also builds the help
    /// id passed to LinksManagementWindow.
    /// </summary>
    static string s_commandId = "ID_COORDINATION_MODEL";
    static string s_addLocalCommandId = "ID_COORDINATIONMODEL_ADD_LOCAL";
    static string s_addAutodeskDocsCommandId = "ID_COORDINATIONMODEL_ADD_AUTODESKDOCS";
    /// <summary>
    /// Set once from Revit.ini; any non-zero value disables the add-docs command.
    /// </summary>
    private static bool s_disableCloudFunctionality = false;
    private static string s_applicationIdString;

    /// <summary>
    /// Assigned only when AdWebServicesBase has an instance; UnRegisterAdWebServiceObserver skips
    /// removal while it is null.
    /// </summary>
    private AdWebServicesObserver _AdWebServicesObserver;

    /// <summary>
    /// Application IdString.
    /// </summary>
    /// <returns>The string representing the GUID of the Revit.DB.ExternalDataTypes.AddIn.</returns>
    public static string GetApplicationIdString()
    {
      // Null until OnStartup has read the active add-in id.
      return s_applicationIdString;
    }

    /// <summary>
    /// Application entry point
    /// </summary>
    /// <param name="application">Application</param>
    /// <returns></returns>
    public Autodesk.Revit.UI.Result OnStartup(UIControlledApplication application)
    {
      s_Error = true;
      s_application = application;
      // The default of 0 keeps cloud features on when the key is missing.
      int disableCloudInRevit = Autodesk.Revit.ApplicationServices.Application.ReadRevitIniInteger("Misc", "DoDEnvironment_DisableCloud", 0);
      s_disableCloudFunctionality = (disableCloudInRevit != 0);

      // Subscribed before the try, so it stays attached even when OnStartup returns Failed or
      // stops early; OnShutdown removes it.
      application.SelectionChanged += Application_SelectionChanged;
      try
      {
        s_applicationIdString = application.ActiveAddInId.GetGUID().ToString();
        // Attached before any early return below, so the UI and snapping servers are still
        // registered after initialization even when command binding is skipped.
        application.ControlledApplication.ApplicationInitialized += OnApplicationInitialized;
      }
      catch (Exception e)
      {
        WriteJournalComment("Exception in CoordinationModelUIApplication.OnStartup(): " + e.ToString());
        return Result.Failed;
      }

      // Returns Succeeded with no commands bound and s_Error still true.
      if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("DisableCoordinationModel")) {
        WriteJournalComment("Aborting initialization of CoordinationModelUIApplication according to debug mode.");
        return Result.Succeeded;
      }

      // If CoordinationModelApplication failed to startup, abort without registering commands.
      // This is necessary for the case when dll's in the Coordination Model appdata folder were corrupt.
      if (!CoordinationModelDBApplication.StartUpSucceeded()) {
        WriteJournalComment("Aborting initialization of CoordinationModelUIApplication, because CoordinationModelDBApplication failed to start.");
        return Result.Succeeded;
      }

      // Added before any command binding, so the data provider stays registered even if a binding
      // below turns out to be unavailable.
      var externalDataManagerService = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.ExternalDataManagerService) as MultiServerService;
      externalDataManagerService.AddServer(new CoordinationModelDataProvider());
      CoordinationModelDataProvider.RegisterCommands();

      if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableOldCoordinationModel")) {
        //
        // Initialize the CoordinationModel Command and its UI state
        //
        RevitCommandId commandId = RevitCommandId.LookupCommandId(s_commandId);
        // If the command cannot be rebound, startup stops with Succeeded and the later bindings
        // and the idling handler are never set up.
        if (commandId.CanHaveBinding)
        {
          AddInCommandBinding binding = application.CreateAddInCommandBinding(commandId);
          binding.Executed += this.Execute;
          binding.CanExecute += this.canExecute;
        }
        else
        {
          WriteJournalComment("Binding to command ID_COORDINATION_MODEL is disabled. Aborting initialization of CoordinationModelUIApplication.");
          return Result.Succeeded;
        }
      }

      RevitCommandId commandIdAddLocal = RevitCommandId.LookupCommandId(s_addLocalCommandId);
      // The null test covers an id that LookupCommandId could not resolve.
      if (commandIdAddLocal != null && commandIdAddLocal.CanHaveBinding)
      {
          AddInCommandBinding addBinding = application.CreateAddInCommandBinding(commandIdAddLocal);
          addBinding.Executed += this.AddLocal_Execute;
          addBinding.CanExecute += this.AddLocal_CanExecute;
      }
      else
      {
          WriteJournalComment("Binding to command ID_COORDINATIONMODEL_ADD_LOCAL is disabled. Aborting initialization of CoordinationModelUIApplication.");
          return Result.Succeeded;
      }

      RevitCommandId commandIdAddAutodeskDocs = RevitCommandId.LookupCommandId(s_addAutodeskDocsCommandId);
      if (commandIdAddAutodeskDocs != null && commandIdAddAutodeskDocs.CanHaveBinding)
      {
        AddInCommandBinding addAutodeskDocsBinding = application.CreateAddInCommandBinding(commandIdAddAutodeskDocs);
        addAutodeskDocsBinding.Executed += this.AddJalranixDocs_Execute;
        addAutodeskDocsBinding.CanExecute += this.AddJalranixDocs_CanExecute;
      }
      else
      {
        WriteJournalComment("Binding to command ID_COORDINATIONMODEL_ADD_AUTODESKDOCS is disabled. Aborting initialization of CoordinationModelUIApplication.");
        return Result.Succeeded;
      }

      // Reached only when both add commands were bound.
      ExternalEventsManager.Instance.RegisterHandlers(false);

      application.Idling += OnApplicationIdling;
      RegisterAdWebServiceObserver();
      // Only a run that gets this far enables the commands.
      s_Error = false;
      return Result.Succeeded;
    }

    private void OnApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
    {
      // Attempt to register the IExternalUIService
      var impl = new LinksManagement.BIM360ExternalDataTypeUIProvider();
      var externalUIServiceId = ExternalServices.BuiltInExternalServices.ExternalUIService;
      // The pattern match skips registration when the service is absent or not single-server;
      // SetActiveServer then makes this provider the one in use.
      if (ExternalServiceRegistry.GetService(externalUIServiceId) is SingleServerService UIService)
      {
        UIService.AddServer(impl);
        UIService.SetActiveServer(impl.GetServerId());
      }

      // Attempt to register an UIProxy with the BIM 360 external data type server validation class
      BIM360ExternalDataTypeServer.UIProxy = new BIM360ModelBrowserUIProvider(s_application);

      // Add snap server
      var snappingService = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.SnappingService) as MultiServerService;
      // The snapping server is added only when the service exists as a MultiServerService.
      if (snappingService != null)
      {
        BIM360SnappingServer snappingServer = new BIM360SnappingServer();
        snappingService.AddServer(snappingServer);
      }
    }

    /// <summary>
    /// Shutdown entry point
    /// </summary>
    /// <param name="application">Application</param>
    /// <returns></returns>
    public Result OnShutdown(UIControlledApplication application)
    {
      // Undoes the subscriptions made in OnStartup; the web-service observer is removed only if it
      // was created.
      application.Idling -= OnApplicationIdling;
      UnRegisterAdWebServiceObserver();
      application.SelectionChanged -= Application_SelectionChanged;
      return Result.Succeeded;
    }

    /// <summary>
    /// Determines whether CoordinationModel can be invoked
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Event</param>
    private void canExecute(object sender, CanExecuteEventArgs e)
    {
      Document document = e.ActiveDocument;
      // MenuItem is only enabled when the active Document is not read only.
      e.CanExecute = document != null && !document.IsReadOnly && (!document.IsFamilyDocument) && (!s_Error);
    }

    /// <summary>
    /// Executes CoordinationModel command
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Event</param>
    public void Execute(object sender, ExecutedEventArgs e)
    {
      // Checked again here because Execute is public and can be called without going through
      // CanExecute.
      if (s_Error)
        return;

      Document document = e.ActiveDocument;

      try
      {
        // Exceptions from the dialog or its transaction group end here and are not passed back to
        // Revit.
        displayMainWindow(document);
      }
      catch (Exception exc)
      {
        var message = exc.Message;
      }
    }

    /// <summary>
    /// Determines whether AddLocal can be invoked
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Event</param>
    private void AddLocal_CanExecute(object sender, CanExecuteEventArgs e)
    {
      Document document = e.ActiveDocument;
      // MenuItem is only enabled when the active Document is not read only.
      e.CanExecute = document != null && !document.IsReadOnly && (!document.IsFamilyDocument) && (!s_Error);
    }

    /// <summary>
    /// Executes AddLocal command
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Event</param>
    private void AddLocal_Execute(object sender, ExecutedEventArgs e) {
      // The flag passed selects the local file source rather than the cloud document source used
      // by AddJalranixDocs_Execute.
      ExternalDataTypeManager.OnAddLink_Click(e.ActiveDocument, BIM360ExternalDataTypeServer.Id, true);
      // If the sender is a UIApplication with an active UI document, its open views are refreshed;
      // otherwise UpdateAllViews wraps the event's document instead.
      UIApplication myApp = sender as UIApplication;
      UIDocument uidoc = null;
      if (myApp != null) {
          uidoc = myApp.ActiveUIDocument;
      }
      if (uidoc != null) {
          uidoc.UpdateAllOpenViews();
          return;
      }
      UpdateAllViews(e.ActiveDocument);
    }

    /// <summary>
    /// Determines whether AddJalranixDocs can be invoked
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Event</param>
    private void AddJalranixDocs_CanExecute(object sender, CanExecuteEventArgs e) {
      int supressMode6Report = Autodesk.Revit.ApplicationServices.Application.ReadRevitIniInteger("System","SuppressModeReport",1);
      Document document = e.ActiveDocument;
      // MenuItem is only enabled when the active Document is not read only.
      e.CanExecute = document != null && !document.IsReadOnly && (!document.IsFamilyDocument) && (!s_Error) && (!s_disableCloudFunctionality);
    }

    /// <summary>
    /// Executes AddJalranixDocs command
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Event</param>
    private void AddJalranixDocs_Execute(object sender, ExecutedEventArgs e) {
      // Passing false selects the cloud source, the counterpart of the true passed by
      // AddLocal_Execute.
      ExternalDataTypeManager.OnAddLink_Click(e.ActiveDocument, BIM360ExternalDataTypeServer.Id, false);
      UIApplication myApp = sender as UIApplication;
      UIDocument uidoc = null;
      if (myApp != null) {
          uidoc = myApp.ActiveUIDocument; 
      }
      if (uidoc != null) {
          uidoc.UpdateAllOpenViews();
          return;
      }
      UpdateAllViews(e.ActiveDocument);
    }

    /// <summary>
    /// Display Main Window
    /// </summary>
    /// <param name="document">Document</param>
    private void displayMainWindow(Document document)
    {
      // Used only to get the main window handle that parents the dialog.
      Autodesk.Revit.UI.UIApplication commandData = new Autodesk.Revit.UI.UIApplication(document.Application);
      var myWindow = default(LinksManagementWindow);
      TransactionGroup transactionGroup = null;
      // Records that OnBeginTransactionGroup was called, so the finally block sends the matching
      // end notification only then; it is set before Start, so a failed Start still gets the end
      // call.
      bool groupBegun = false;
      try
      {
        // Instantiate MainWindow class
        myWindow = new LinksManagementWindow(new LinksManagementViewModel(document), String.Format("H{0}", s_commandId));
        myWindow.SetParent(commandData.MainWindowHandle);

        transactionGroup = new TransactionGroup(document, Resources.String_CoordinationModelManagement);

        CoordinationModelDBApplication.OnBeginTransactionGroup(document);
        groupBegun = true;
        // The group stays open for the whole modal dialog and gathers the transactions the window
        // commits.
        transactionGroup.Start();

        myWindow.ShowDialog();

        // DialogResult is a nullable bool: only an explicit true keeps the changes by merging them
        // into one transaction, while false or null rolls them all back.
        if (myWindow.DialogResult == true)
        {
          transactionGroup.Assimilate();
        }
        else
        {
          transactionGroup.RollBack();
        }

        // The end notification is sent in the finally block; exceptions are rethrown to the
        // caller.
      }
      catch (Exception ex)
      {
        var message = ex.Message;
        throw;
      }
      finally
      {
        // Closes the window if an exception left it showing, then disposes the group before the
        // end notification goes out.
        if (myWindow?.IsVisible == true)
          myWindow.Close();
        transactionGroup?.Dispose();
        if (groupBegun)
          CoordinationModelDBApplication.OnEndTransactionGroup(document);
      }
    }

    public static void UpdateAllViews(Document document)
    {
      // Creates a new UIDocument wrapper for the given document on each call.
      UIDocument uidoc = new UIDocument(document);
      uidoc.UpdateAllOpenViews();
    }

    public static void WriteJournalComment(string comment)
    {
      // Does nothing before OnStartup has stored the application.
      s_application?.ControlledApplication?.WriteJournalComment(comment, false);
    }

    /// <summary>
    /// Make the provided elements visible.
    /// </summary>
    /// <param name="ids"></param>
    public static void ShowElements(Document document, HashSet<ElementId> ids) {
      // Needs a stored application and at least one id; the elements are brought into view first
      // and then made the current selection.
      if (s_application != null && ids?.Count > 0) {
        s_application.m_uiapplication?.ActiveUIDocument?.ShowElements(ids);
        s_application.m_uiapplication?.ActiveUIDocument?.Selection?.SetElementIds(ids);
      }
    }

    public static void ShowAuthenticationErrorDialog() {
      // Built from resource strings, and TitleAutoPrefix false keeps the title exactly as given.
      TaskDialog mainDialog1 = new TaskDialog(Autodesk.CoordinationModelUI.Properties.Resources.String_UnauthenticatedUserTitle);
      mainDialog1.MainInstruction = Autodesk.CoordinationModelUI.Properties.Resources.String_UnauthenticatedUserText;
      mainDialog1.FooterText = "<a href=\"#\">" + Autodesk.CoordinationModelUI.Properties.Resources.String_TaskDialogHelpText + "</a>";
      mainDialog1.AllowCancellation = true;
      mainDialog1.CommonButtons = TaskDialogCommonButtons.Close;
      mainDialog1.DefaultButton = TaskDialogResult.Close;
      mainDialog1.TitleAutoPrefix = false;
      mainDialog1.Show();
    }

    private void RegisterAdWebServiceObserver()
    {
      AdWebServicesBase adWebServicesBase = AdWebServicesBase.GetInstance();
      if (adWebServicesBase != null)
      {
        _AdWebServicesObserver = new AdWebServicesObserver();
        adWebServicesBase.AddObserver(_AdWebServicesObserver);
      }
    }

    private void UnRegisterAdWebServiceObserver()
    {
      AdWebServicesBase adWebServicesBase = AdWebServicesBase.GetInstance();
      if (adWebServicesBase != null && _AdWebServicesObserver != null)
      {
        // The observer is removed by its id rather than by the object itself.
        adWebServicesBase.RemoveObserver(_AdWebServicesObserver.GetId());
      }
    }

    private void OnApplicationIdling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
    {
      // Model Links can't be loaded during Application Startup
      // so we Request it from Model loading. We call it when Application is Idle
      UIApplication uiApp = sender as UIApplication;
      // Runs on every idle event, and TryReload receives all open documents each time.
      DocumentSet documentSet = uiApp.Application.Documents;
      MissingCloudLinksHandler.Instance.TryReload(documentSet);
    }

    public static bool GetDisableCloudFunctionality()
    {
      // The value is set only in OnStartup and does not change afterwards.
      return s_disableCloudFunctionality;
    }

    private void Application_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      UIApplication uiApp = sender as UIApplication;
      BIM360ExternalDataTypeServer myBIM360EDTS = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();
      if (uiApp == null || uiApp.ActiveUIDocument == null || e == null)
      {
        return;
      }

      Document myDb = e.GetDocument();
      IList<Reference> SelRefs = e.GetReferences();
      if (myDb == null || SelRefs == null)
      {
        return;
      }

      ISet<ElementId> cacheEids = new HashSet<ElementId>();
      foreach (Reference sref in SelRefs)
      {
        // Only whole-element references with type NONE are kept, so references to faces, edges and
        // other subelements are skipped.
        if (sref.ElementReferenceType != ElementReferenceType.REFERENCE_TYPE_NONE)
        {
          continue;
        }
        cacheEids.Add(sref.ElementId);
      }

      // Called even when no whole element is selected, so a cleared selection reaches the cache as
      // an empty set.
      myBIM360EDTS.CacheSelectedRevitElementIds(cacheEids);
    }
  }
}

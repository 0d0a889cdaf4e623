/*
 * Wires a cloud-model and collaboration add-in into the host application. At startup it binds four
 * built-in commands (save as cloud model, collaborate, collaborate to cloud, open cloud model) to
 * its own CanExecute and Executed handlers. It also forwards theme, recent-file and
 * project-visibility events to EventDispatcher.Instance. Once the application has initialized, it
 * creates the shared helper and service clients, shows the web home page in the model browser,
 * registers the web-services observer and hooks journal playback of open-document events. The
 * static UIApp, ProductInfo, Utility and client properties hold the state that the handlers and
 * the static save-as workflow read. Save as cloud model runs a chain of checks (viewer mode,
 * background calculation, sign-in, subscription and accounts) before a WPF window picks the target
 * and a progress dialog follows the upload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.Windows;
using System.Diagnostics;

using System.Windows.Controls;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;


using Autodesk.Revit.DB.Collaborate; 
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.ExtensibleStorage;

using AddInJournalClient;

using ModelBrowser.ExternalEvents;
using ModelBrowser.Journal;

using ModelBrowserDB;
using ModelBrowserDB.C4R;
using UserInterfaceUtility.Framework.APIHandlers;

using SysDebug = System.Diagnostics.Debug;
using IOPath = System.IO.Path;

using Autodesk.Revit.SSONET;
using static UIFramework.JournalRibbonEvent;
using System.Net.NetworkInformation;

using Autodesk.UI.Windows;

using ModelBrowser.WorksharingUI.CollaborateInitialDialogs.Commands;

using Newtonsoft.Json;

namespace ModelBrowser
{
    #region ModelBrowserApplication

    /// <summary>
    /// Host entry point: the host calls OnStartup when loading the add-in and OnShutdown when
    /// closing. Most other methods here run as callbacks registered from OnStartup or from the
    /// initialized handler, or are called from those callbacks.
    /// </summary>
    internal class ModelBrowserApplication : IExternalApplication
    {
        #region properties

        /// <summary>
        /// Set in OnStartup and set back to null in OnShutdown. AppInitializedHandler shows the
        /// home page only while it is non-null, and the journal playback handler uses it without a
        /// check.
        /// </summary>
        public static UIControlledApplication UIApp { get; protected set; }

        public static RevitProductInfo ProductInfo { get; protected set; }

        /// <summary>
        /// Utility and the two service clients below stay null until HandleApplicationInitialized
        /// runs, so any code that reads them before the host has initialized sees null.
        /// </summary>
        public static Utility Utility { get; private set; }
    
        public static ModelBrowserDB.C4R.VersioningServiceClient RcmVersioningServiceClient { get; private set; }
   
        public static ModelBrowserDB.C4R.ManagementServiceClient RcmManagementServiceClient { get; private set; }
        #endregion

        /// <summary>
        /// Created only when AdWebServicesBase.GetInstance returns an instance; the id it reports
        /// is what UnRegisterAdWebServiceObserver uses to remove it.
        /// </summary>
        AdWebServicesObserver adWSObserver;

        /// <summary>
        /// Created at most once, by RegisterDocumentEventObserver, around EventDispatcher.Instance.
        /// </summary>
        DocumentEventObserver docEventObserver;

        // The home page's browser control, kept as an object so that this class loads where WPF can't.
        object browser;
        #region IExternalApplication
        /// <summary>
        /// Registers everything in one pass and always returns Succeeded. Two
        /// ApplicationInitialized handlers are added: AppInitializedHandler first and
        /// HandleApplicationInitialized at the end. Both are subscribed to the same event, so each
        /// runs once the host has finished initializing.
        /// </summary>
        public Result OnStartup(UIControlledApplication uiApp)
        {
            // Register CloudModelUIServer
            EntitlementExternalServiceUtils.RegisterCloudModelUIServer(new CloudModelUIServer());

            ControlledApplication application = uiApp.ControlledApplication;
            application.ApplicationInitialized += this.AppInitializedHandler;

            UIApp = uiApp;

            // Register bindings for save, open and collaborate commands
            RevitCommandId idSaveAsCloudModelCmd = RevitCommandId.LookupCommandId("ID_REVIT_FILE_SAVE_AS_CLOUD_MODEL");
            // Each binding takes over a built-in command. The host asks CanExecute whether to
            // enable the command and calls Executed when it is chosen. The same pattern repeats
            // for the collaborate, collaborate-to-cloud and open-cloud-model commands below.
            AddInCommandBinding bindingSaveasCloudModelCmd = uiApp.CreateAddInCommandBinding(idSaveAsCloudModelCmd);
            bindingSaveasCloudModelCmd.Executed += new EventHandler<ExecutedEventArgs>(this.BindingSaveasCloudModelCmd_Executed);
            bindingSaveasCloudModelCmd.CanExecute += new EventHandler<CanExecuteEventArgs>(this.BindingSaveasCloudModelCmd_CanExecute);

            RevitCommandId idCollaborateCmd = RevitCommandId.LookupCommandId("ID_COLLABORATE");
            AddInCommandBinding bindingCollaborateCmd = uiApp.CreateAddInCommandBinding(idCollaborateCmd);
            bindingCollaborateCmd.Executed += new EventHandler<ExecutedEventArgs>(this.BindingCollaborateCmd_Executed);
            bindingCollaborateCmd.CanExecute += new EventHandler<CanExecuteEventArgs>(this.BindingCollaborateCmd_CanExecute);

            RevitCommandId idCollaborateCloudCmd = RevitCommandId.LookupCommandId("ID_COLLABORATE_360");
            AddInCommandBinding bindingCollaborateCloudCmd = uiApp.CreateAddInCommandBinding(idCollaborateCloudCmd);
            bindingCollaborateCloudCmd.Executed += new EventHandler<ExecutedEventArgs>(this.BindingCollaborateCloudCmd_Executed);
            bindingCollaborateCloudCmd.CanExecute += new EventHandler<CanExecuteEventArgs>(this.BindingCollaborateCloudCmd_CanExecute);

            RevitCommandId idOpenCloudModelCmd= RevitCommandId.LookupCommandId("ID_FILE_OPEN_CLOUD_MODEL");
            AddInCommandBinding bindingOpenCloudModelCmd = uiApp.CreateAddInCommandBinding(idOpenCloudModelCmd);
            bindingOpenCloudModelCmd.Executed += new EventHandler<ExecutedEventArgs>(this.BindingOpenCloudModelCmd_Executed);
            bindingOpenCloudModelCmd.CanExecute += new EventHandler<CanExecuteEventArgs>(this.BindingOpenCloudModelCmd_CanExecute);

            uiApp.ThemeChanged += new EventHandler<Autodesk.Revit.UI.Events.ThemeChangedEventArgs>(ThemeChanged);

            uiApp.getUIApplication().UserInterfaceOptionsChanged +=  new EventHandler<Autodesk.Revit.UI.Events.UserInterfaceOptionsChangedEventArgs>(UserInterfaceOptionsChanged);
            uiApp.getUIApplication().RecentPinStatusChanged +=new EventHandler<Autodesk.Revit.UI.Events.RecentPinStatusChangedEventArgs>(RecentPinStatusChanged);
            uiApp.getUIApplication().ProjectVisibilityOptionsChanged += new EventHandler<Autodesk.Revit.UI.Events.ProjectVisibilityOptionsChangedEventArgs>(ProjectVisibilityOptionsChanged);

			// Wraps the controlled application's product data; SaveAsCloudModel reads its
			// ProductType for the entitlement check.
			ProductInfo = new RevitProductInfo(uiApp.ControlledApplication);

            RegisterDocumentEventObserver(uiApp.ControlledApplication);

            uiApp.ControlledApplication.ApplicationInitialized += new EventHandler<Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs>(HandleApplicationInitialized);

            return Result.Succeeded;
       
        }

        /// <summary>
        /// Undoes the observer and event registrations made in OnStartup. Removing with new
        /// delegate instances works because C# delegates compare equal when they refer to the same
        /// method and target.
        /// </summary>
        public Result OnShutdown(UIControlledApplication uiApp)
        {
            UnRegisterDocumentEventObserver(uiApp.ControlledApplication);
            UnRegisterAdWebServiceObserver();

            uiApp.ThemeChanged -= new EventHandler<Autodesk.Revit.UI.Events.ThemeChangedEventArgs>(ThemeChanged);

            uiApp.getUIApplication().UserInterfaceOptionsChanged -= new EventHandler<Autodesk.Revit.UI.Events.UserInterfaceOptionsChangedEventArgs>(UserInterfaceOptionsChanged);
            uiApp.getUIApplication().RecentPinStatusChanged -=new EventHandler<Autodesk.Revit.UI.Events.RecentPinStatusChangedEventArgs>(RecentPinStatusChanged);

            uiApp.getUIApplication().ProjectVisibilityOptionsChanged -= new EventHandler<Autodesk.Revit.UI.Events.ProjectVisibilityOptionsChangedEventArgs>(ProjectVisibilityOptionsChanged);

            UIApp = null;

            return Result.Succeeded;
        }
        #endregion

        #region Cloud

        /// <summary>
        /// Uses the sender, the host Application, to create the Utility helper and the versioning
        /// and management service clients through CreateInstanceWithExtendedApiServices. The
        /// save-as workflow then reads Utility through its static property.
        /// </summary>
        private void HandleApplicationInitialized(object sender, Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs args)
        {
            Utility = (sender as Autodesk.Revit.ApplicationServices.Application)
               .CreateInstanceWithExtendedApiServices<Utility>();

            RcmVersioningServiceClient = (sender as Autodesk.Revit.ApplicationServices.Application)
               .CreateInstanceWithExtendedApiServices<ModelBrowserDB.C4R.VersioningServiceClient>();

            RcmManagementServiceClient = (sender as Autodesk.Revit.ApplicationServices.Application)
               .CreateInstanceWithExtendedApiServices<ModelBrowserDB.C4R.ManagementServiceClient>();
        }

        private void RegisterDocumentEventObserver(ControlledApplication application)
        {
            // The null check means a second call leaves the existing observer and its handlers in
            // place instead of registering twice.
            if (docEventObserver == null)
            {
                docEventObserver = new DocumentEventObserver(EventDispatcher.Instance);
                docEventObserver.RegisterEventHandlers(application);
            }
        }

        private void UnRegisterDocumentEventObserver(ControlledApplication application)
        {
            // Does nothing if no observer was ever registered.
            if (docEventObserver != null)
            {
                docEventObserver.UnRegisterEventHandlers(application);
            }
        }

        /// <summary>
        /// Does nothing when the web-services singleton is missing, leaving adWSObserver null,
        /// which the unregister method then also treats as nothing to do.
        /// </summary>
        private void RegisterAdWebServiceObserver()
        {      
            Autodesk.Revit.AdWebServicesBase awsBase = Autodesk.Revit.AdWebServicesBase.GetInstance();
            if (awsBase != null)
            {
                adWSObserver = new AdWebServicesObserver(EventDispatcher.Instance);
                awsBase.AddObserver(adWSObserver);
            }
        }

        private void UnRegisterAdWebServiceObserver()
        {          
            Autodesk.Revit.AdWebServicesBase awsBase = Autodesk.Revit.AdWebServicesBase.GetInstance();
            if (awsBase != null && adWSObserver != null)
            {
                // Removes by the id the observer reports, which is why the observer instance is
                // kept in a field.
                awsBase.RemoveObserver(adWSObserver.GetId());
            }            
        }

        #endregion

        #region Handler registration
        /// <summary>
        /// Hands UIApp to the analytics singleton before collecting initial data, passing whether
        /// the recent-file page is enabled, then registers the external event handlers with false.
        /// </summary>
        private void AppInitializedHandler(object send, ApplicationInitializedEventArgs evtArgs)
        {
            ModelBrowserAdpAnalytics.Instance.setApplication(UIApp);

            ModelBrowserAdpAnalytics.Instance.collectInitialData(true, !RecentFileProvider.IsRecentFilePageDisabled());

            ExternalEventsManager.Instance.RegisterHandlers(false);
            // The UI steps need UIApp. Showing the home page stores the browser that the
            // open-cloud-model command's CanExecute checks, so that command stays disabled until
            // this runs.
            if (UIApp != null)
            {
                this.browser = ShowHomePage();
                RegisterAdWebServiceObserver();
                RegisterOpenDocumentHandler(send, evtArgs);
            }
        }

        /// <summary>
        /// The home page (WPF) in the host's model browser, in a method of its own so that the start runs up to it where WPF can't load.
        /// </summary>
        private static object ShowHomePage()
        {
            WebViewer webContent = new WebViewer();
            UIApp.SetModelBrowserContent(webContent);
            return webContent.browser;
        }
        #endregion

        #region Journal playback

        /// <summary>
        /// Registers OnOpenDocumentPlayback with the journal ribbon framework under the
        /// open-document event name; the sender and event arguments are not used.
        /// </summary>
        private void RegisterOpenDocumentHandler(object sender, EventArgs e)
        {
            UIFramework.JournalRibbonEvent.registerPlayBackHandler(ModelBrowserAddinEvent.OpenDocumentEvent, new UIFramework.JournalRibbonEvent.EventPlayBackHandler(OnOpenDocumentPlayback));
        }

        /// <summary>
        /// Expects the event name, one separator character, then the URN and the source joined by
        /// the first colon. For "&lt;event&gt;:urn1:recent" the content is "urn1:recent", giving
        /// urn "urn1" and source "recent". Strings for other events are ignored.
        /// </summary>
        private void OnOpenDocumentPlayback(string journalStr)
        {
            if (!journalStr.StartsWith(ModelBrowserAddinEvent.OpenDocumentEvent))
            {
                return;
            }
            // execute Open Document 
            string contentStr = journalStr.Substring(ModelBrowserAddinEvent.OpenDocumentEvent.Length + 1);
            // If the content has no colon, IndexOf returns -1 and the Substring below throws
            // ArgumentOutOfRangeException.
            int index = contentStr.IndexOf(':');

            string urn = contentStr.Substring(0, index);
            string source = contentStr.Substring(index + 1);

            // Uses the static UIApp, so playback relies on OnStartup having stored it.
            OpenModelWrapper.Execute(UIApp.getUIApplication(), null, urn, source);
        }
        #endregion

        #region Help method

        /// <summary>
        /// The condition reduces to !IsModelInCloud &amp;&amp; !IsWorkshared: when the model is not
        /// in the cloud, the second clause becomes just !IsWorkshared. A local, non-workshared
        /// model gives true; any cloud or workshared model gives false.
        /// </summary>
        private bool IsNoCollaborationEnabled(Document doc)
        {
            return (!doc.IsModelInCloud) &&
                   ((!doc.IsWorkshared) || doc.IsModelInCloud);
        }

        #endregion

        #region Collaborate command handler

        /// <summary>
        /// If the sender isn't a UIApplication, this only journals the fact and leaves e.CanExecute
        /// as it was. Otherwise the command needs an active document, no viewer mode, collaboration
        /// enabled in the ribbon debug setting, a model that is neither workshared nor in the
        /// cloud, and CanEnableWorksharing.
        /// </summary>
        private void BindingCollaborateCmd_CanExecute(object sender, CanExecuteEventArgs e)
        {
            UIApplication UIApp = sender as UIApplication;
            if(UIApp == null)
            {
                JournalUtils.JournalInitializationStatus("bindingCollaborateCmd_CanExecute","no UIApplication is available");
                return;
            }

            if (UIApp.ActiveUIDocument == null
                || UIApp.IsViewerModeActive
                || !DebugModeInterface.getEnableCollaborationInRibbon())
            {
                e.CanExecute = false;
                return;
            }

            Document doc = UIApp.ActiveUIDocument.Document;           

            e.CanExecute = IsNoCollaborationEnabled(doc) && doc.CanEnableWorksharing();
 
        }

        /// <summary>
        /// Shows the collaborate UI while the collaborate-initialization flag is set. The flag is
        /// set and editors are cleared first, and the finally block resets the flag whether
        /// ShowCollaborateCommand succeeds or throws. Any exception is journaled and reported with
        /// the generic collaboration-failed dialog.
        /// </summary>
        private void BindingCollaborateCmd_Executed(object sender, ExecutedEventArgs e)
        {
            UIApplication UIApp = sender as UIApplication;

            if (UIApp == null)
            {
                JournalUtils.JournalInitializationStatus("bindingCollaborateCmd_Executed", "no UIApplication is available");
                return;
            }

            try
            {

                CollaborateInitialionInterface.setCollaborateInitialionFlag(true);
                CollaborateInitialionInterface.clearAllEditors();

                ShowCollaborateCommand showCollaborateCommand = new ShowCollaborateCommand(UIApp);

                showCollaborateCommand.Execute(null);      
            }
            catch(Exception ex)
            {
                JournalUtils.JournalInitializationStatus("bindingCollaborateCmd_Executed", "an exception occurred: " + ex);
                ShowFailedCollaborationError();
            }
            finally
            {
                CollaborateInitialionInterface.setCollaborateInitialionFlag(false);
            }
        }
        #endregion

        #region  Collaborate cloud command handler

        /// <summary>
        /// Unlike the local collaborate command, this one is enabled only for a document that is
        /// already workshared, is not in the cloud and can enable worksharing. It uses the same
        /// gates for the sender, active document, viewer mode and ribbon setting.
        /// </summary>
        private void BindingCollaborateCloudCmd_CanExecute(object sender, CanExecuteEventArgs e)
        {
            UIApplication UIApp = sender as UIApplication;
            if (UIApp == null)
            {
                JournalUtils.JournalInitializationStatus("BindingCollaborateCloudCmd_CanExecute","no UIApplication is available");
                return;
            }

            if (UIApp.ActiveUIDocument == null
               || UIApp.IsViewerModeActive
               || !DebugModeInterface.getEnableCollaborationInRibbon())
            {
                e.CanExecute = false;
                return;
            }

            Document doc = UIApp.ActiveUIDocument.Document;

            e.CanExecute = doc.IsWorkshared
                    && !doc.IsModelInCloud
                    &&doc.CanEnableWorksharing();
        }

        /// <summary>
        /// Runs SaveLocalFileCommand first. Only if that command reports it can no longer execute
        /// afterwards does the method go on into SaveAsCloudModel with the collaborate flag set.
        /// The finally block resets the initialization flag on every path, including the early
        /// return.
        /// </summary>
        private void BindingCollaborateCloudCmd_Executed(object sender, ExecutedEventArgs e)
        {
            UIApplication UIApp = sender as UIApplication;

            if (UIApp == null)
            {
                JournalUtils.JournalInitializationStatus("bindingCollaborate360Cmd_Executed", "no UIApplication is available");
                return;
            }

            try
            {
                CollaborateInitialionInterface.setCollaborateInitialionFlag(true);
                CollaborateInitialionInterface.clearAllEditors();

                SaveLocalFileCommand saveLocalFileCommand = new SaveLocalFileCommand(UIApp);
                saveLocalFileCommand.Execute(null);           
                // When this is true the method simply ends and no cloud save takes place.
                if (saveLocalFileCommand.CanExecute(UIApp) == false)
                {
                    SaveAsCloudModel(UIApp, true);
                    return;
                }
                
            }
            catch (Exception ex)
            {
                JournalUtils.JournalInitializationStatus("bindingCollaborateCmd_Executed", "an exception occurred: " + ex);
                ShowFailedCollaborationError();
            }
            finally
            {
                CollaborateInitialionInterface.setCollaborateInitialionFlag(false);
            }
        }
        #endregion

        #region Save as cloud model command handler

        /// <summary>
        /// Throws when the sender isn't a UIApplication instead of disabling the command. The
        /// command needs an active non-family document that can enable worksharing, is not already
        /// in the cloud, and has the cloud collaboration add-on loaded. A workshared document is
        /// also excluded on the LT product.
        /// </summary>
        private void BindingSaveasCloudModelCmd_CanExecute(object sender, CanExecuteEventArgs e)
        {
            UIApplication UIApp = sender as UIApplication;
            if (UIApp == null)
                throw new Exception("from save command execution.");

            try
            {
                e.CanExecute = UIApp.ActiveUIDocument != null
                    && !UIApp.ActiveUIDocument.Document.IsFamilyDocument
                    && (!UIApp.ActiveUIDocument.Document.IsWorkshared ||
                    UIApp.Application.Product != ProductType.LT)
                    && UIApp.ActiveUIDocument.Document.CanEnableWorksharing()
                    && !UIApp.ActiveUIDocument.Document.IsModelInCloud
                    && Autodesk.Revit.ApplicationServices.Application.IsCloudCollaborationAddonLoaded();
            }
            catch (Exception ex)
            {
                // An exception while evaluating the conditions disables the command and writes the
                // reason to the journal, so it doesn't reach the host.
                e.CanExecute = false;
                UIApp.Application.WriteJournalComment(string.Format("Save as cloud model command is disabled because of {0}", ex.Message), true);
            }
        }

        private void BindingSaveasCloudModelCmd_Executed(object sender, ExecutedEventArgs e)
        {
            // Clears editors before delegating. A null sender reaches SaveAsCloudModel, which
            // throws for a null app.
            CollaborateInitialionInterface.clearAllEditors();

            UIApplication UIApp = sender as UIApplication;

            SaveAsCloudModel(UIApp, false);
           
        }
        #endregion

        /// <summary>
        /// Casts the stored home-page browser. Unless its address already contains the
        /// cloud-section marker, it points the browser at the home page URL with that fragment,
        /// then invokes the model browser command.
        /// </summary>
        private void BindingOpenCloudModelCmd_Executed(object sender, ExecutedEventArgs e)
        {
            var browser = (Autodesk.UI.Windows.WebOnDesktop.Controls.WebBrowserControl)this.browser;
            if (!(browser.Address.Contains("BIM360")))
            {
                browser.Address = AddressHelper.GetHomePageUrl()+"#/BIM360";
            }
            UIFrameworkServices.CommandHandlerService.invokeCommandHandler("ID_REVIT_MODEL_BROWSER");
        }

        private void BindingOpenCloudModelCmd_CanExecute(object sender, CanExecuteEventArgs e)
        {
            // Enabled only after ShowHomePage has stored the browser, so the Executed handler
            // always has a non-null object to cast.
            e.CanExecute = browser!=null ;
        }

        #region Business logis
        /// <summary>
        /// Runs the checks for a cloud save in order and returns quietly at the first that fails:
        /// viewer mode, background calculation, sign-in, then subscription and entitlement. Only
        /// when all of them pass does it derive the model name and open the save-as window.
        /// isCollobrateWorkflow marks a call from the collaborate-to-cloud command and makes the
        /// entitlement check treat the model as workshared.
        /// </summary>
        public static void SaveAsCloudModel(UIApplication app, bool isCollobrateWorkflow)
        {
            if (app == null)
                throw new Exception("from save as cloud model command execution.");

            // handle the exception: When viewer mode is enabled, save as local file command is disabled,
            // but save as cloud model command is still enabled in UI.
            if (app.IsViewerModeActive)
            {
                // In viewer mode the license dialog is shown unless this debug mode suppresses UI.
                // The file-not-saved dialog and the return happen either way.
                if (!Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("ForceViewerModeAndSuppressUI"))
                {
                    TaskDialog lidlg = new TaskDialog(ModelBrowser.Properties.Resources.String_Revit_CurrentLicenseStatusTitle);
                    lidlg.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                    lidlg.TitleAutoPrefix = false;
                    lidlg.MainInstruction = String.Format(ModelBrowser.Properties.Resources.String_Revit_CurrentLicenseStatus_MainInstruction,
                        app.Application.VersionName, app.Application.VersionBuild, app.Application.VersionName);
                    lidlg.MainContent = ModelBrowser.Properties.Resources.String_Revit_CurrentLicenseStatus_MainContent;
                    lidlg.Show();
                }

                TaskDialog dlg = new TaskDialog("Revit");
                dlg.TitleAutoPrefix = false;
                dlg.MainInstruction = ModelBrowser.Properties.Resources.String_Revit_FileNotSaved;
                dlg.Show();
                return;
            }

            Document doc = app.ActiveUIDocument.Document;
            if (doc == null)
                throw new Exception("from save as cloud model command execution.");

            //If background calculation is running, fail to save as cloud model.
            if (doc.IsBackgroundCalculationInProgress())
            {
                using (TaskDialog dlg = new TaskDialog(ModelBrowser.Properties.Resources.String_Revit_CalculationInProgressTitle))
                {
                    dlg.MainInstruction = ModelBrowser.Properties.Resources.String_Revit_CannotSaveAsCloudModelCalcInProgressInstruction;
                    dlg.MainContent = ModelBrowser.Properties.Resources.String_Revit_CannotSaveAsCloudModelCalcInProgressContent;
                    dlg.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                    dlg.TitleAutoPrefix = false;
                    dlg.CommonButtons = TaskDialogCommonButtons.Close;

                    dlg.Show();
                }
                return;
            }

            //Bring up the sign-in dialog, if the sign in didn't succeed, that means the user is not signed in.
            if ( !UserInterfaceUtility.Framework.Auth.AuthWorkflows.HandleSSOForCloudWorkflow())
            {
                return;
            }

            // The subscription and account flags are both gathered first, because the entitlement
            // helper receives them together with the product type.
            bool hasSubscription = Autodesk.Revit.ApplicationServices.Application.IsOnSubscription();

            // Waits synchronously on the async account lookup, so the calling thread blocks until
            // it completes; an exception inside the task surfaces here as an AggregateException.
            Task<bool> task = ModelBrowserDB.Utility.HasBIM360AccountsAsync();
            task.Wait();
            bool hasAccounts = task.Result;

            // The single | evaluates both operands and is true when the document is already
            // workshared or the call comes from the collaborate workflow. A false result from the
            // helper ends the command.
            if (!Utility.HandleSubAndEntilementForSaveasCloudModelCommand(app.MainWindowHandle, ModelBrowser.ModelBrowserApplication.ProductInfo.ProductType,
                app.ActiveUIDocument.Document.IsWorkshared | isCollobrateWorkflow, hasSubscription, hasAccounts))
            {
                return ;
            }


            // Only a title ending in lowercase ".rvt" loses its extension, cut at the last dot.
            // "Tower.rvt" becomes "Tower" and "A.b.rvt" becomes "A.b", while "Tower.RVT" is kept
            // whole.
            var modelName = app.ActiveUIDocument.Document.Title;
            if (modelName.EndsWith(".rvt"))
            {
                modelName = modelName.Substring(0, modelName.LastIndexOf('.'));
            }

            SaveAsCloudModelToChosenPlace(app, modelName, isCollobrateWorkflow);
        }

        /// <summary>
        /// The save-as window and the upload's progress dialog (WPF), in a method of their own so that the checks before them
        /// run where WPF can't load.
        /// </summary>
        private static void SaveAsCloudModelToChosenPlace(UIApplication app, string modelName, bool isCollobrateWorkflow)
        {
            // The window is owned by the host main window and starts with the derived model name.
            // Everything below runs only when ShowDialog returns true, so cancelling does nothing.
            SaveAsCloudModelWindow win = new SaveAsCloudModelWindow(app.MainWindowHandle, modelName);
            win.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, "SaveAsCloudModelWindow");
            if (win.ShowDialog() == true)
            {
                string accountId = win.AccountId;
                string region = win.Region;
                string projectId = win.ProjectId;
                string projectName = win.ProjectName;
                string folderId = win.FolderId;
                string modelNameH = win.ModelName.Trim();
                // An empty account id throws before the try block, so the exception leaves this
                // method instead of showing the failure dialog.
                if (string.IsNullOrEmpty(accountId))
                    throw new Exception("Failed to get the path from Save as dialog.");
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(String.Format("Accounnt Id: {0}", accountId));
                sb.AppendLine(String.Format("Region: {0}", region));
                sb.AppendLine(String.Format("Project Id: {0}", projectId));
                sb.AppendLine(String.Format("Project Name: {0}", projectName));
                sb.AppendLine(String.Format("Folder Id: {0}", folderId));
                sb.AppendLine(String.Format("Model Name: {0}", modelNameH));

       
                // Writes the chosen account, region, project, folder and name to the journal as
                // one multi-line comment.
                app.Application.WriteJournalComment(sb.ToString(), true);

                try
                {
  
                    // The upload goes ahead if either the cloud-model or the
                    // workshared-cloud-model entitlement check passes; the no-access dialog
                    // appears only when both fail.
                    if (!Utility.HasCloudModelEntitlement(true) && !Utility.HasWorksharedCloudModelEntitlement(true))
                    {
                        TaskDialog dlg = new TaskDialog(Properties.Resources.String_Revit_FailedToSaveAsCloudModelTitle);
                        dlg.TitleAutoPrefix = false;
                        dlg.MainInstruction = Properties.Resources.String_Revit_NoAccessToProjectMessage;
                        dlg.Show();
                        return ;
                    }
     
                    ModelBrowser.WorksharingUI.CollaborationProgressDialog dialog = null;

                    // Describes the target project as one external service keyed by the project
                    // id. Its Data carries the picked account under the hub-id key, plus the
                    // region and folder.
                    Autodesk.Revit.CloudWorksharing.DocumentManagement.IProject ccP = new Autodesk.Revit.CloudWorksharing.DocumentManagement.IProject()
                    {
                        Name = projectName,
                        ExternalServices = new List<Autodesk.Revit.CloudWorksharing.DocumentManagement.IExternalService>
                        {
                            new Autodesk.Revit.CloudWorksharing.DocumentManagement.IExternalService()
                            {
                                Id = projectId,
                                Name = ModelBrowser.WorksharingUI.Constants.ForgeDm,
                                Data = new Dictionary<string, object>
                                {
                                    { ModelBrowser.WorksharingUI.Constants.ExternalServicesHubId, accountId },
                                    { ModelBrowser.WorksharingUI.Constants.ExternalServicesRegion, region },
                                    { ModelBrowser.WorksharingUI.Constants.ExternalServicesFolderId, folderId },
                                }
                            },

                        }
                    };

                    // The event parameters and owner handle are stored on the dialog class before
                    // its shared Instance is fetched and shown.
                    ModelBrowser.WorksharingUI.CollaborationProgressDialog.SetEventParams(app.ActiveUIDocument.Document, modelNameH, 
                        ccP, isCollobrateWorkflow);

                    ModelBrowser.WorksharingUI.CollaborationProgressDialog.SetOwnerWindowHandle(app.MainWindowHandle);
                    dialog = ModelBrowser.WorksharingUI.CollaborationProgressDialog.Instance;

                    dialog.SetParent(app.MainWindowHandle);
                    // The host main window is disabled and the dialog is opened with Show, so this
                    // call returns while the dialog stays up and the main window takes no input.
                    ModelBrowser.WorksharingUI.Utils.NativeMethods.EnableWindow(app.MainWindowHandle, false);
                    dialog.Show();
                }
                catch (Exception ex)
                {
                    // An exception from the entitlement check or the dialog setup is shown to the
                    // user by its message instead of propagating.
                    TaskDialog dlg = new TaskDialog(Properties.Resources.String_Revit_FailedToSaveAsCloudModelTitle);
                    dlg.TitleAutoPrefix = false;
                    dlg.MainInstruction = ex.Message;
                    dlg.Show();
                }
            } 
        }
        #endregion

        #region Theme changed
        /// <summary>
        /// Reacts only to changes of the current theme; other kinds of theme change return at once.
        /// The theme read from UIThemeManager is sent with "ThemeChanged". A host
        /// ApplicationException while reading it is written to the journal instead.
        /// </summary>
        public void ThemeChanged(object sender, Autodesk.Revit.UI.Events.ThemeChangedEventArgs args)
        {
            if (args.ThemeChangedType != Autodesk.Revit.UI.ThemeType.CurrentTheme)
            {
                return;
            }

            try
            {
                UITheme theme = UIThemeManager.CurrentTheme;
                if (EventDispatcher.Instance != null)
                {
                    EventDispatcher.Instance.DispatchEvent("ThemeChanged", theme);
                }
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException ex)
            {
                UIFrameworkServices.JournalService.outputComment("Failed to get CurrentTheme in ThemeChanged: " + ex.Message);
            }
        }
        #endregion

        #region UserInterfaceOptionsChanged and  RecentPinStatusChanged

        /// <summary>
        /// Any change of interface options is passed on as "RecentFileChanged".
        /// RecentPinStatusChanged raises the same event name, so listeners get one signal for both.
        /// </summary>
        public void UserInterfaceOptionsChanged(object sender, Autodesk.Revit.UI.Events.UserInterfaceOptionsChangedEventArgs args)
        {
            if (EventDispatcher.Instance != null)
            {
                EventDispatcher.Instance.DispatchEvent("RecentFileChanged");
            }
        }

        public void RecentPinStatusChanged(object sender, Autodesk.Revit.UI.Events.RecentPinStatusChangedEventArgs args)
        {
            // Same dispatch as above, except that a host ApplicationException is caught and
            // written to the journal.
            try
            {
                if (EventDispatcher.Instance != null)
                {
                    EventDispatcher.Instance.DispatchEvent("RecentFileChanged");
                }
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException ex)
            {
                UIFrameworkServices.JournalService.outputComment("Failed to get recent file page status in RecentPinStatusChanged: " + ex.Message);
            }
        }

        /// <summary>
        /// Project visibility changes are passed on as "ProjectsChanged"; nothing is sent while the
        /// dispatcher instance is null.
        /// </summary>
        public void ProjectVisibilityOptionsChanged(object sender, Autodesk.Revit.UI.Events.ProjectVisibilityOptionsChangedEventArgs args)
        {
            if (EventDispatcher.Instance != null)
            {
                EventDispatcher.Instance.DispatchEvent("ProjectsChanged");
            }
        }

        #endregion
        #region Simple collaboration
        
        /// <summary>
        /// Shared by both collaborate handlers: a cancellable dialog with empty content under the
        /// failure message and a single Close button, which is also the default.
        /// </summary>
        public static void ShowFailedCollaborationError()
        {
            TaskDialog dlg = new TaskDialog(ModelBrowser.WorksharingUI.CollaborateUIRes.CollaborationFailedTitle);
            dlg.MainInstruction = ModelBrowser.WorksharingUI.CollaborateUIRes.CollaborationFailedMessage;
            dlg.MainContent = "";
            dlg.AllowCancellation = true;
            dlg.CommonButtons = TaskDialogCommonButtons.Close;
            dlg.DefaultButton = TaskDialogResult.Close;
            dlg.TitleAutoPrefix = false;
            dlg.Show();
        }

        #endregion
    }
    #endregion
}

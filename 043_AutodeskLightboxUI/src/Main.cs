/*
 * Revit external application that wires Lightbox association tools and the changes review pane
 * into the Revit session. OnStartup reads an ini flag, builds the command bindings, subscribes
 * document, view, selection, idling, pane-visibility and theme handlers, registers the
 * web-services observer and the assisted-association updaters, and creates the changes review pane
 * last. OnShutdown detaches the same handlers and unregisters those updaters. Document and view
 * events go to two parallel receivers: the DockablePaneHelper singleton and the changes review
 * controller, which stays null until the pane is set up. Idling commits pending changed data,
 * refreshes the palette and pulls in external changes, while the extra commands, a ribbon menu and
 * configuration load only under debug-mode switches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System.IO;
using Autodesk.Revit.DB.ExtensibleStorage;
using UserInterfaceUtility.Framework.APIHandlers;
using Newtonsoft.Json;
using UIFramework;
using Autodesk.LightboxUI.Properties;
using System.Reflection;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit;
using System.IO.Compression;
using Autodesk.CoordinationModelDB;
using Autodesk.Revit.SSONET;
using Autodesk.LightboxDB;
using Autodesk.LightboxUI.ChangesReview;

namespace Autodesk.LightboxUI
{
    /// <summary>
    /// Implements the Revit add-in interface IExternalApplication
    /// </summary>
    public class Main : IExternalApplication, IUIProxyAssociations, IUIProxy
    {
        /// <summary>
        /// Command bindings created in OnStartup; each is built from the UIControlledApplication
        /// and is then only held in this list, which nothing else in this class reads.
        /// </summary>
        List<LBCmdBinding> _commands;
        // Kept as an object, so the application loads where WPF is absent (the page is made in OnStartup).
        private object _changesReviewViewObject = null;
        /// <summary>
        /// Typed view over the object field; the cast happens on each access, so the page type is
        /// touched only when this property is used, first in RegisterChangesReviewPane.
        /// </summary>
        private ChangesReviewPanePage _changesReviewView { get => (ChangesReviewPanePage)_changesReviewViewObject; set => _changesReviewViewObject = value; }
        /// <summary>
        /// Null until RegisterChangesReviewPane assigns it, so every handler reaches it through a
        /// null check; events arriving before then, or after a failed pane setup, skip the changes
        /// review work.
        /// </summary>
        private ChangesReviewController _changesReviewController = null;
        /// <summary>
        /// True when the Revit ini value Misc/DoDEnvironment_DisableCloud is non-zero; it is passed
        /// to ChangesReviewCmd and not read anywhere else here.
        /// </summary>
        private bool _disableCloudInDoDEnv = false;

        /// <summary>
        /// Observer added to the AdWebServicesBase singleton at startup and kept so shutdown can
        /// remove it by its id; it stays null if no instance existed.
        /// </summary>
        private AdWebServicesObserver _adWSObserver = null;

        /// <summary>
        /// Close the given application.
        /// </summary>
        ///
        /// <param name="application">
        /// An handle to the application being closed.
        /// </param>
        ///
        /// <returns>
        /// Indicates if the external application completes its work successfully.
        /// </returns>
        public Result OnShutdown(UIControlledApplication application)
        {
            // Each += in OnStartup has a matching -= here on the same handler, with the same
            // ControlledApplication null check guarding the document events.
            if(application.ControlledApplication != null)
            {
                application.ControlledApplication.DocumentCreated -= ControlledApplication_DocumentCreated;
                application.ControlledApplication.DocumentOpened -= ControlledApplication_DocumentOpened;
                application.ControlledApplication.DocumentChanged -= ControlledApplication_DocumentChanged;
                application.ControlledApplication.DocumentClosing -= ControlledApplication_DocumentClosing;
                application.ControlledApplication.DocumentSaving -= ControlledApplication_DocumentSaving;
            }

            application.DockableFrameVisibilityChanged -= AppDockableFrameVisibilityChanged;
            application.ViewActivated -= Application_ViewActivated;
            application.Idling -= LightboxIdling;
            application.ThemeChanged -= ThemeChanged;

            // Removes the observer only if one was registered at startup.
            UnRegisterAdWebServiceObserver();
            application.SelectionChanged -= Application_SelectionChanged;

            // Ids filled by InitializeAssistedAssociation during OnStartup; the list comes from
            // its field initializer, so this loop runs zero times if nothing was added.
            foreach (UpdaterId updaterId in _assistedAssociationUpdaterIds)
            {
                UpdaterRegistry.UnregisterUpdater(updaterId);
            }
            // Shutdown reports success unconditionally.
            return Result.Succeeded;
        }

        /// <summary>
        /// Startup of revit add-in application  
        /// </summary>
        /// <param name="application">
        /// An UIControlledApplication instance representing the container of the external application.
        /// </param>
        /// <returns>
        /// Indicates if the external application completes its work successfully.
        /// </returns>
        public Result OnStartup(UIControlledApplication application)
        {
            // Reads an integer from the Revit ini file with 0 as default, so a missing entry
            // leaves the flag false; any non-zero value, for example 1 or -1, sets it.
            var disableCloudDoD = Autodesk.Revit.ApplicationServices.Application.ReadRevitIniInteger("Misc", "DoDEnvironment_DisableCloud", 0);
            _disableCloudInDoDEnv = disableCloudDoD != 0;

            // The selection handler is subscribed before the commands are built; OnShutdown
            // removes it separately from the other application events.
            application.SelectionChanged += Application_SelectionChanged;
            _commands = new List<LBCmdBinding>();

            _commands.Add(new AddAnalytical2PhysicalRelationCmd(application));
            _commands.Add(new RemoveAssociationCmd(application));
            _commands.Add(new HighlightRelationCounterpartsCmd(application));
            ExternalEventsManager.Instance.RegisterHandlers(false);
            application.Idling += LightboxIdling;
            application.ViewActivated += Application_ViewActivated;
            application.DockableFrameVisibilityChanged += AppDockableFrameVisibilityChanged;
            // Document-level events live on ControlledApplication, so they are attached only when
            // it is present.
            if (application.ControlledApplication != null)
            {
                application.ControlledApplication.DocumentCreated += ControlledApplication_DocumentCreated;
                application.ControlledApplication.DocumentOpened += ControlledApplication_DocumentOpened;
                application.ControlledApplication.DocumentChanged += ControlledApplication_DocumentChanged;
                application.ControlledApplication.DocumentClosing += ControlledApplication_DocumentClosing;
                application.ControlledApplication.DocumentSaving += ControlledApplication_DocumentSaving;
            }
            
            // debug mode. more commands to add in this case
            if ( Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("Lightbox_Changes"))
            {
                // These three commands, the associations proxy, the Lightbox dockable pane and the
                // BIM360 proxy are set up only under the Lightbox_Changes debug mode, although the
                // handlers call DockablePaneHelper in every mode.
                _commands.Add(new AddAssociationCmd(application));
                _commands.Add(new ApplicableRulesCmd(application));
                _commands.Add(new CheckChangesCmd(application));

                if(Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("Lightbox_InternalUtilities"))
                {
                    // The ribbon menu needs both Lightbox_Changes and Lightbox_InternalUtilities,
                    // since this check is nested inside the first.
                    AddMenu(application);
                }
                // Hands this instance to the Lightbox client manager as its associations proxy, so
                // that manager can call back into this class.
                Autodesk.LightboxDB.LightboxClientManager.GetInstance().UIProxyAssocs = this;
                DockablePaneHelper.GetInstance().RegisterLBDockablePanel(application);                
                BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().LightboxProxy = LightboxProxyImpl.Instance;
            }

            // Added in every mode, unlike the debug-only commands above; it receives the ini flag
            // read at the start.
            _commands.Add(new ChangesReviewCmd(application, _disableCloudInDoDEnv));

            application.ThemeChanged += ThemeChanged;

            RegisterAdWebServiceObserver();

            // Passes the updater id list by ref so the initializer can fill or replace it;
            // OnShutdown later unregisters each id it holds.
            AssistedAssociationUpdater.InitializeAssistedAssociation(application, ref _assistedAssociationUpdaterIds);

            //Initialize Configs
            if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("Lightbox_InternalUtilities"))
            {
                // Unlike AddMenu, this depends only on Lightbox_InternalUtilities and not on
                // Lightbox_Changes.
                DBConfigurationHelper.Instance.Initialize();
            }

            // Set on every start, unlike UIProxyAssocs above, which needs debug mode.
            Autodesk.LightboxDB.LightboxClientManager.GetInstance().UIProxy = this;
            // Last, as nothing above needs it: where WPF is absent the start ends at its page.
            RegisterChangesReviewPane(application);

            // Success is returned only if nothing above threw; exceptions are not caught in this
            // method.
            return Result.Succeeded;
        }

        /// <summary>
        /// The changes review pane, its page (WPF) and controller; apart from OnStartup, so that the start runs up to the
        /// page where WPF is absent.
        /// </summary>
        private void RegisterChangesReviewPane(UIControlledApplication application)
        {
            // The page gets Revit's language setting and must exist before the controller, which
            // is constructed around it; both then go to the pane helper for registration.
            _changesReviewView = new ChangesReviewPanePage(application.ControlledApplication.Language);
            _changesReviewController = new ChangesReviewController(_changesReviewView);
            // The controller field is already assigned before this registration, so handlers may
            // reach it from the previous line on.
            ChangesReviewDockablePaneHelper.GetInstance().RegisterChangesReviewDockablePane(application, _changesReviewController, _changesReviewView);
        }

        private void Application_SelectionChanged(object sender, Autodesk.Revit.UI.Events.SelectionChangedEventArgs e)
        {
            // Acts only when the sender is a UIApplication with an active document and the event
            // carries both a document and a reference list.
            var uiApp = sender as UIApplication;
            if (uiApp != null && uiApp.ActiveUIDocument != null && e != null)
            {
                var doc = e.GetDocument();
                var elems = e.GetReferences();
                if (doc != null && elems != null)
                {
                    // Neither pane shown resets all highlights; the changes review pane shown
                    // leaves everything to that pane; only the Lightbox pane shown resets when
                    // there is no changes data, when both modified and deleted counts are zero or
                    // below, or when the selection is empty. For example, 3 modified elements and
                    // a selection of 2 references pass every check and leave highlights untouched
                    // here.
                    if (!DockablePaneHelper.GetInstance().IsShown() && !ChangesReviewDockablePaneHelper.GetInstance().IsShown())
                    {
                        // no panel. no reason to highlight anything
                        HighlightHelper.ResetAllHighlightForElementsInDocument(doc);
                        return;
                    }

                    // Skipped whenever the changes review pane is visible, even if the Lightbox
                    // pane is shown too.
                    if (!ChangesReviewDockablePaneHelper.GetInstance().IsShown())
                    {
                        var changesData = DockablePaneHelper.GetInstance().GetModelChangesData();

                        if (changesData != null)
                        {
                            if (changesData.ModifiedElementsNo <= 0 && changesData.DeletedElementsNo <= 0)
                            {
                                // no changes, so no highlight
                                HighlightHelper.ResetAllHighlightForElementsInDocument(doc);
                                return;
                            }
                            if (!elems.Any())
                            {
                                // empty selection. no reason to highlight anything
                                HighlightHelper.ResetAllHighlightForElementsInDocument(doc);
                                return;
                            }
                        }
                        else
                        {
                            // no changes data. no reason to highlight anything
                            HighlightHelper.ResetAllHighlightForElementsInDocument(doc);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Register AdWebService Callback handler
        ///              and initialize 
        /// </summary>
        private void RegisterAdWebServiceObserver()
        {
            // Registration depends on the singleton existing; when it is null, _adWSObserver stays
            // null and shutdown skips removal.
            AdWebServicesBase instance = AdWebServicesBase.GetInstance();
            if(instance != null)
            {
                // The observer is given the shared EventDispatcher, the same one ThemeChanged
                // dispatches through.
                _adWSObserver = new AdWebServicesObserver(EventDispatcher.Instance );
                instance.AddObserver(_adWSObserver);
            }
        }

        /// <summary>
        /// Unregister AdWebService observer/callback handler
        /// </summary>
        private void UnRegisterAdWebServiceObserver()
        {
            AdWebServicesBase instance = AdWebServicesBase.GetInstance();
            if (instance != null && _adWSObserver != null)
            {
                // Removal is by the observer's id rather than by reference.
                instance.RemoveObserver(_adWSObserver.GetId());
            }
        }

        /// <summary>
        /// theme changed handler
        /// </summary>
        private void ThemeChanged(object sender, Autodesk.Revit.UI.Events.ThemeChangedEventArgs args)
        {
            try
            {
                // Reading CurrentTheme can raise a Revit ApplicationException, caught below;
                // otherwise the theme object is dispatched under the event name ThemeChanged to
                // listeners on the shared dispatcher.
                UITheme theme = UIThemeManager.CurrentTheme;
                var evDispatcher = EventDispatcher.Instance;
                if (evDispatcher != null)
                {
                    evDispatcher.DispatchEvent("ThemeChanged", theme);
                }
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException ex)
            {
                // On failure the handler writes a journal comment and dispatches nothing.
                UIFrameworkServices.JournalService.outputComment("Failed to get CurrentTheme in ThemeChanged: " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Document saving event handler
        /// </summary>
        private void ControlledApplication_DocumentSaving(object sender, DocumentSavingEventArgs e)
        {
            if (e != null)
            {
                // Both receivers get the saving notification, the Lightbox pane helper first, the
                // same order used by every document event here.
                DockablePaneHelper.GetInstance().OnDocumentSaving(e.Document);
                _changesReviewController?.OnDocumentSaving(e.Document);
            }
        }

        /// <summary>
        /// Document created event handler
        /// </summary>
        private void ControlledApplication_DocumentCreated(object sender, DocumentCreatedEventArgs e)
        {
            if (e != null)
            {
                // A newly created document is handled exactly like an opened one by both
                // receivers.
                DockablePaneHelper.GetInstance().OnDocumentOpened(e.Document);
                _changesReviewController?.OnDocumentOpened(e.Document);
            }
        }

        /// <summary>
        /// Document open event handler
        /// </summary>
        private void ControlledApplication_DocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            // Only opens reported as Succeeded are forwarded; failed or cancelled opens are
            // ignored.
            if (e != null && e.Status == RevitAPIEventStatus.Succeeded)
            { 
                DockablePaneHelper.GetInstance().OnDocumentOpened(e.Document);
                _changesReviewController?.OnDocumentOpened(e.Document);
            }
        }

        /// <summary>
        /// Document closing event handler
        /// </summary>
        private void ControlledApplication_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            if (e != null)
            {
                // Forwarded to both receivers, pane helper first, as with the other document
                // events.
                DockablePaneHelper.GetInstance().OnDocumentClosing(e.Document);
                _changesReviewController?.OnDocumentClosing(e.Document);
            }
        }

        /// <summary>
        /// Document changed event handler
        /// </summary>
        private void ControlledApplication_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            if (e != null)
            {
                var doc = e.GetDocument();
                // The Lightbox pane helper sees every change, undo included; only the changes
                // review branch below tells the operations apart.
                DockablePaneHelper.GetInstance().OnDocumentChanged(doc);

                // changes review changes
                if (_changesReviewController != null)
                {
                    // For any operation other than an undo, the id collections are copied into
                    // HashSets for the controller; for example a transaction adding 2 elements and
                    // modifying 5 passes sets of sizes 2, 0 and 5.
                    if (e.Operation != UndoOperation.TransactionUndone)
                    {
                        var added = new HashSet<ElementId>(e.GetAddedElementIds());
                        var deleted = new HashSet<ElementId>(e.GetDeletedElementIds());
                        var modified = new HashSet<ElementId>(e.GetModifiedElementIds());

                        _changesReviewController.OnDocumentChanged(e.GetDocument(), added, deleted, modified);
                    }
                    else if (e.Operation == UndoOperation.TransactionUndone)
                    {
                        // On undo no id sets are passed; the controller is instead asked to set
                        // its coordination-models cache data from the document.
                        _changesReviewController.SetCoordinationModelsCacheData(e.GetDocument());
                    }
                }
            }
        }

        /// <summary>
        /// View activated event handler
        /// </summary>
        private void Application_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            var uiApp = sender as UIApplication;
            if (uiApp !=null && e != null)
            {
                // Both receivers get the UI application, the document and the newly active view;
                // the event is dropped when the sender is not a UIApplication.
                DockablePaneHelper.GetInstance().OnViewActivated(uiApp, e.Document, e.CurrentActiveView);
                _changesReviewController?.OnViewActivated(uiApp, e.Document, e.CurrentActiveView);
            }
        }

        /// <summary>
        /// Dockable frame visibility changed event handler
        /// </summary>
        private void AppDockableFrameVisibilityChanged(object sender, Autodesk.Revit.UI.Events.DockableFrameVisibilityChangedEventArgs e)
        {
            var uiApp = sender as UIApplication;
            // Each pane's visibility change goes to its own helper or controller.
            if (uiApp != null && e != null && e.PaneId == DockablePaneHelper.GetInstance().LBDockablePaneId)
            {
                // Only events for the two known pane ids are forwarded; events for any other pane
                // fall through both branches and are ignored.
                DockablePaneHelper.GetInstance().OnAppDockableFrameVisibilityChanged(uiApp, e.DockableFrameShown);
            }
            else if (uiApp != null && e != null && e.PaneId == ChangesReviewDockablePaneHelper.GetInstance().ChangesReviewDockablePaneId)
            {
                _changesReviewController?.OnAppDockableFrameVisibilityChanged(uiApp, e.DockableFrameShown);
            }
        }

        /// <summary>
        /// Lightbox commands menu
        /// </summary>
        /// <param name="app">
        /// An UIControlledApplication instance representing the container of the external application
        /// </param>
        private void AddMenu(UIControlledApplication app)
        {
            // Buttons below name command classes by full type name in this same assembly, so the
            // path read here is where Revit loads them from.
            string thisAssemblyPath = Assembly.GetExecutingAssembly().Location;
            string assemblyName = Path.GetFileNameWithoutExtension(thisAssemblyPath);

            RibbonPanel LightboxRibbonPanel = null;
            // Reuses a panel named Lightbox if this application already has one, otherwise creates
            // it; if the lookup or creation throws, creation is tried once more in the catch.
            try
            {
                // get the already applications for the revit
                var ribbons = app.GetRibbonPanels();
                if (ribbons != null && ribbons.Count>0)
                {
                    LightboxRibbonPanel = ribbons.Where(u => u.Name == "Lightbox").FirstOrDefault();
                }
                if (LightboxRibbonPanel == null)
                {
                    // Create a ribbon panel and add a new push button to it.
                    LightboxRibbonPanel = app.CreateRibbonPanel("Lightbox");
                }
            }
            catch (Exception)
            {
                LightboxRibbonPanel = app.CreateRibbonPanel("Lightbox");
            }

            // One contextual help object, pointing to a URL, is shared by every button on both
            // panels.
            ContextualHelp contextualHelp =
                  new ContextualHelp(ContextualHelpType.Url,
                  "http://www.help.example/adv-steel-revit-extension-help-2017-enu");

            PushButtonData hightlightCounterpart = new PushButtonData("Highlight counterpart"
                , "Highlight counterpart"
                , thisAssemblyPath, "Autodesk.LightboxUI.CmdHighlightCounterpart");

            // AddItem returns a RibbonItem, which is cast to PushButton so contextual help can be
            // attached.
            PushButton pushEntityDialogButton = LightboxRibbonPanel.AddItem(hightlightCounterpart) as PushButton;
            pushEntityDialogButton.SetContextualHelp(contextualHelp);


            PushButtonData executeRulesData = new PushButtonData("Execute rules"
                , "Execute rules"
                , thisAssemblyPath, "Autodesk.LightboxUI.CmdApplyRulesOnChanges");

            PushButton executeRulesButton = LightboxRibbonPanel.AddItem(executeRulesData) as PushButton;
            executeRulesButton.SetContextualHelp(contextualHelp);

            PushButtonData addSrcTgtParentText = new PushButtonData("Add association"
                , "Add association"
                , thisAssemblyPath, "Autodesk.LightboxUI.AddSourceTargetAssociationCmd");

            PushButton pushButtonAddSrcTgtParentText = LightboxRibbonPanel.AddItem(addSrcTgtParentText) as PushButton;
            pushButtonAddSrcTgtParentText.SetContextualHelp(contextualHelp);

            PushButtonData dataAcknowledgeChanges = new PushButtonData("Acknowledge change"
                , "Acknowledge change"
                , thisAssemblyPath, "Autodesk.LightboxUI.AcknowledgeChangeCmd");
            PushButton pushButtonAcknowledgeChange = LightboxRibbonPanel.AddItem(dataAcknowledgeChanges) as PushButton;
            pushButtonAcknowledgeChange.SetContextualHelp(contextualHelp);

            PushButtonData dataDumpCoordinationState = new PushButtonData("Dump coordination state" 
                , "Dump coordination state"
                , thisAssemblyPath, "Autodesk.LightboxUI.DumpCoordinationStateCmd");
            PushButton pushButtonDataDumpCoordinationState = LightboxRibbonPanel.AddItem(dataDumpCoordinationState) as PushButton;
            pushButtonDataDumpCoordinationState.SetContextualHelp(contextualHelp);

            // Same find-or-create pattern as above, for the panel named LightboxManyToMany.
            RibbonPanel LightboxManyToManyRibbonPanel = null;
            try
            {
                // get the already applications for the revit
                var ribbons = app.GetRibbonPanels();
                if (ribbons != null && ribbons.Count > 0)
                {
                    LightboxManyToManyRibbonPanel = ribbons.Where(u => u.Name == "LightboxManyToMany").FirstOrDefault();
                }
                if (LightboxManyToManyRibbonPanel == null)
                {
                    // Create a ribbon panel and add a new push button to it.
                    LightboxManyToManyRibbonPanel = app.CreateRibbonPanel("LightboxManyToMany");
                }
            }
            catch (Exception)
            {
                LightboxManyToManyRibbonPanel = app.CreateRibbonPanel("LightboxManyToMany");
            }

            {
                // The label texts on this panel end in a space and two contain a newline, which
                // splits the caption over two lines; the internal names carry neither.
                PushButtonData addAssociation = new PushButtonData("Add association"
                  , "Add association "
                  , thisAssemblyPath, "Autodesk.LightboxUI.AddMMAssociationCmd");
                PushButton pushButtonAddAssociation = LightboxManyToManyRibbonPanel.AddItem(addAssociation) as PushButton;
                pushButtonAddAssociation.SetContextualHelp(contextualHelp);

                PushButtonData removeMMAssociation = new PushButtonData("Remove all associations for element"
                  , "Remove all associations for element "
                  , thisAssemblyPath, "Autodesk.LightboxUI.RemoveMMAssociationCmd");
                PushButton pushButtonRemoveMMAssociation = LightboxManyToManyRibbonPanel.AddItem(removeMMAssociation) as PushButton;
                pushButtonRemoveMMAssociation.SetContextualHelp(contextualHelp);

                PushButtonData addElemToMMAssociation = new PushButtonData("Edit Association - Add elements"
                                                                            , "Edit Association \n Add elements "
                                                                            , thisAssemblyPath
                                                                            , "Autodesk.LightboxUI.AddElementsToMMAssocCmd");
                PushButton pushButtonAddElemToMMAssoc = LightboxManyToManyRibbonPanel.AddItem(addElemToMMAssociation) as PushButton;
                pushButtonAddElemToMMAssoc.SetContextualHelp(contextualHelp);

                PushButtonData removeElemFromMMAssociation = new PushButtonData("Edit Association - Remove elements"
                    , "Edit Association \n Remove elements "
                    , thisAssemblyPath, "Autodesk.LightboxUI.RemoveElementsFromMMAssocCmd");
                PushButton pushButtonRemoveElemFromMMAssoc = LightboxManyToManyRibbonPanel.AddItem(removeElemFromMMAssociation) as PushButton;
                pushButtonRemoveElemFromMMAssoc.SetContextualHelp(contextualHelp);

                PushButtonData highlightElemNeighbors = new PushButtonData("Highlight Neighbors"
                    , "Highlight Neighbors "
                    , thisAssemblyPath, "Autodesk.LightboxUI.CmdHighlightElementNeighbors");
                PushButton pushButtonHighlightElemNeighbors = LightboxManyToManyRibbonPanel.AddItem(highlightElemNeighbors) as PushButton;
                pushButtonHighlightElemNeighbors.SetContextualHelp(contextualHelp);

                PushButtonData highlightElemCounterparts = new PushButtonData("Highlight counterparts"
                    , "Highlight counterparts "
                    , thisAssemblyPath, "Autodesk.LightboxUI.CmdHighlightElementCounterparts");
                PushButton pushButtonHighlightElemCounterparts = LightboxManyToManyRibbonPanel.AddItem(highlightElemCounterparts) as PushButton;
                pushButtonHighlightElemCounterparts.SetContextualHelp(contextualHelp);

            }
        }

        /// <summary>
        /// Idling event handler
        /// </summary>
        private void LightboxIdling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            var uiApp = sender as UIApplication;
            // Work runs only while a document is active in the UI; with none, uiDoc or doc is null
            // and the handler does nothing.
            var uiDoc = uiApp.ActiveUIDocument;
            var doc = uiDoc?.Document;
            if(doc != null)
            {
                if(DockablePaneHelper.GetInstance().IsShown())
                {
                    // Registration of the modeless UI is repeated on every idle tick while the
                    // Lightbox pane is shown.
                    DockablePaneHelper.GetInstance().RegisterModelessUI(uiApp);
                }
                // Pending changed data is committed on each idle tick, and the palette is
                // refreshed only when the commit returns data.
                var changedData = LightboxProxyImpl.Instance.CommitPendingChangedData(doc);
                if (changedData != null)
                {
                    DockablePaneHelper.GetInstance().UpdatePalette(doc);
                }

                // changes review event - external changes are processed only if the journal is not playing.
                if (!uiApp.Application.IsJournalPlaying())
                {
                    // During journal playback this step is skipped, so replayed sessions do not
                    // pull in external changes.
                    ProcessExternalChanges(doc);
                }
            }
        }

        /// <summary>
        /// ILightBox event handler for repository update event
        /// </summary>
        /// <param name="lbProjectId"></param>
        public void LighboxReposUpdated(string lbProjectId)
        {
            // Maps the Lightbox project id back to its open Revit document; when none is found,
            // nothing is refreshed.
            var doc = RevitRepoStorageHelper.GetRevitDocument(lbProjectId);
            if (doc != null)
            {
                DockablePaneHelper.GetInstance().UpdatePalette(doc);
            }
        }
        public void ChangesCalculationFinished(Autodesk.Revit.DB.Document doc)
        {
            // Forwards to the Lightbox pane helper only; the changes review controller is not
            // told.
            DockablePaneHelper.GetInstance().ChangesCalculationFinished(doc);
        }

        public void ExecuteDynamoScripts(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ElementId localElemId)
        {
            // Forwards the document and the element id unchanged to the Lightbox pane helper.
            DockablePaneHelper.GetInstance().ExecuteDynamoScripts(doc, localElemId);
        }

        public void ExecuteAllChangesRequests(Autodesk.Revit.DB.Document doc)
        {
            // Forwards to the Lightbox pane helper for the whole document.
            DockablePaneHelper.GetInstance().ExecuteAllChangesRequests(doc);
        }

        // refreshes the changes review panel controller with the new visible changes
        public void ProcessExternalChanges(Document doc)
        {
            if (doc != null && _changesReviewController != null)
            {
                // All three steps run on each call because |= does not short-circuit: if drawing
                // creation reports true and the other two report false, hasChanges ends true and
                // the notification below still fires once.
                bool hasChanges = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().CreateOrUpdateDrawingsForLocalSvfFiles();
                hasChanges |= BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().ProcessCollectedChangedObjectsIdsMapping();
                hasChanges |= _changesReviewController.UpdateHighlight(doc);

                if (hasChanges)
                {
                    // The notification uses the Autodesk.Revit.DB client manager, not the
                    // LightboxDB one used in OnStartup, and passes InvalidElementId with the tag
                    // ProcessChanges because it concerns no single element.
                    Autodesk.Revit.DB.LightboxClientManager.GetInstance().ChangesRequestForElementExecuted(doc, ElementId.InvalidElementId, "ProcessChanges");
                }
            }
        }

        /// <summary>
        /// Declared last but created before OnStartup runs, as field initializers run in the
        /// constructor; InitializeAssistedAssociation may replace it through the ref parameter.
        /// </summary>
        private List<UpdaterId> _assistedAssociationUpdaterIds = new List<UpdaterId>();
    }
}

/*
 * Revit external application that wires the P&ID modeler add-in into the host at startup and
 * unwires it at shutdown. OnStartup installs an assembly resolver that loads missing dependencies
 * from the add-in's own folder. It then registers the dockable pane, event workers, document and
 * UI event handlers, two updaters, command bindings and two warning definitions. Family reload
 * tracking is split over two events: the loading handler records the document and class name in
 * instance fields, and the loaded handler consumes and clears them. OnShutdown removes event
 * handlers, the logout observer, both updaters and the command bindings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using System.Linq;

using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.IO;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.IFC;
using RevitModelingHost.ViewModels;
using RevitModelingHost.RevitHelpers;
using PnIDModeler;
using RevitModelingHost.Resources;
using Autodesk.Revit.SSONET;
using PnIDModeler.Models;

namespace RevitModelingHost
{
    class RevitPnIDIteropRibbonPanel : IExternalApplication
    {
        /// <summary>
        /// Set by AppFamilyLoadingIntoDocument only when the family is cached in settings and
        /// cleared by AppFamilyLoadedIntoDocument; together with _doc and _sPnidClassName it
        /// carries state from one event to the next.
        /// </summary>
        private bool _bFamilyCachedInSettings = false;
        private string _sPnidClassName = null;
        private Autodesk.Revit.DB.Document _doc = null;

        /// <summary>
        /// Each entry ties a Revit command id to its handlers; BindingCommands skips ids that Revit
        /// cannot look up.
        /// </summary>
        private static readonly List<CommandBindingInfo> PnIdCommandBindings
        = new List<CommandBindingInfo>()
        {
            new CommandBindingInfo()
            {
                CommandId = "ID_MEP_PNID_MODELER",
                CanExecuteHandler = PnIDInterop.CanPnIdModelerCommandExecute,
                ExecutedHandler = PnIDInterop.PnIdModelerCommandExecute
            },
            new CommandBindingInfo()
            {
                CommandId = "ID_MEP_PNID_SETTINGS",
                CanExecuteHandler = PnIDInteropSettings.CanPnIdSettingsCommandExecute,
                ExecutedHandler = PnIDInteropSettings.PnIdSettingsCommandExecute
            },
            new CommandBindingInfo()
            {
                CommandId = "ID_DEBUG_EXPORT_PNID_VIEWER",
                CanExecuteHandler = PnIDInteropViewerExport.CanPnIdViewerExportCommandExecute,
                ExecutedHandler = PnIDInteropViewerExport.PnIdViewerExportCommandExecute
            },
        };

        public Result OnStartup(UIControlledApplication application)
        {
            // For the Vasari product the add-in registers nothing, and OnShutdown returns early in
            // the same way, so the two stay symmetric.
            if (application.ControlledApplication.Product == ProductType.Vasari)
            {
                return Result.Succeeded;
            }
            
            // Hooking the AssemblyResolve event
            var myDomain = AppDomain.CurrentDomain;
            // Hooked first, so type loads in the following steps can fall back to ResolveAssembly.
            myDomain.AssemblyResolve += ResolveAssembly;

            // Host app initialization waits for ApplicationInitialized, whose sender is passed as
            // the Application to ClientApp.Initialize.
            application.ControlledApplication.ApplicationInitialized 
                += new EventHandler<ApplicationInitializedEventArgs>(HandleApplicationInitialized);

            DockablePaneId dpId = new DockablePaneId(DockableWindowUtils._Id);
            // Registration is skipped when a pane with this id already exists.
            if (!DockablePane.PaneIsRegistered(dpId))
            {
                DockableWindowUtils dockableWindow = PnIDInterop.DockableMainWindow;
                dockableWindow.Register(application);
            }

            TransferPnIDSettingsEventHandler.create();
            PnIDExternalEventHandlerManager.Instance.RegisterHandlers();

            application.ControlledApplication.DocumentOpened += new EventHandler<DocumentOpenedEventArgs>(GlobalInfo.application_DocumentOpened);
            application.ControlledApplication.DocumentChanged += new EventHandler<DocumentChangedEventArgs>(GlobalInfo.application_DocumentChanged);
            application.ControlledApplication.DocumentClosing += new EventHandler<DocumentClosingEventArgs>(GlobalInfo.application_DocumentClosing);
            application.ControlledApplication.DocumentClosed += new EventHandler<DocumentClosedEventArgs>(GlobalInfo.application_DocumentClosed);
            application.ControlledApplication.DocumentCreated += new EventHandler<DocumentCreatedEventArgs>(GlobalInfo.application_DocumentCreated);

            application.ControlledApplication.FamilyLoadingIntoDocument += new EventHandler<FamilyLoadingIntoDocumentEventArgs>(this.AppFamilyLoadingIntoDocument);
            application.ControlledApplication.FamilyLoadedIntoDocument += new EventHandler<FamilyLoadedIntoDocumentEventArgs>(this.AppFamilyLoadedIntoDocument);

            application.ApplicationClosing += new EventHandler<Autodesk.Revit.UI.Events.ApplicationClosingEventArgs>(this.ApplicationIsClosing);
            application.TransferringProjectStandards += new EventHandler<TransferringProjectStandardsEventArgs>(GlobalInfo.application_TransferringSettings);
            application.TransferredProjectStandards += new EventHandler<TransferredProjectStandardsEventArgs>(GlobalInfo.application_TransferSettings);
            application.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(GlobalInfo.application_OnIdling);

            application.ControlledApplication.DocumentSynchronizingWithCentral += new EventHandler<DocumentSynchronizingWithCentralEventArgs>(GlobalInfo.application_DocumentSyncingWithCenter);
            application.ControlledApplication.DocumentSynchronizedWithCentral += new EventHandler<DocumentSynchronizedWithCentralEventArgs>(GlobalInfo.application_DocumentSyncedWithCenter);
            // The observer is removed by its id in OnShutdown.
            Autodesk.Revit.AdWebServicesBase.GetInstance().AddObserver(LogoutObserver.GetInstance());

            PipePropertyUpdater.RegisterPipePropertyUpdater(application);
            AccessoryAndEquipmentPropertyUpdater.RegisterAccessoryAndEquipmentPropertyUpdater(application);

            //register command bindings
            BindingCommands(application);

            // Registers two warning definitions under ids from GlobalInfo, with their messages
            // taken from ResourceMain.
            FailureDefinition.CreateFailureDefinition(GlobalInfo.MiniWarningId, FailureSeverity.Warning, ResourceMain.WrongOrderWarningMessage);
            FailureDefinition.CreateFailureDefinition(GlobalInfo.SchemaLostWarningId, FailureSeverity.Warning, ResourceMain.SchemaLostWarningMessage);

            RevitHostApp.AddinIdForUPI = application.ActiveAddInId;

            return Result.Succeeded;
        }

        private void HandleApplicationInitialized(object sender, ApplicationInitializedEventArgs args)
        {
            ClientApp.Initialize<RevitHostApp>(sender as Autodesk.Revit.ApplicationServices.Application);
        }

        /// <summary>
        /// Returning null declines a request and lets the normal load failure stand.
        /// </summary>
        private Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            // Satellite resource assemblies are never served from here.
            if (args.Name.Contains(".resources"))
                return null;

            // Try to load assembly with the same exact name
            var result = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.FullName == args.Name);
            // An assembly already loaded with the exact full name is returned, so it is not loaded
            // a second time.
            if (result != null)
                return result;

            // Fetch folder where the dll expected to be
            var modulePath = Assembly.GetExecutingAssembly().Location;
            // dll filename
            var filename = args.Name.Split(',')[0] + ".dll".ToLower();
            // For a request such as "Foo.Core, Version=..., Culture=neutral", the text before the
            // first comma plus ".dll" gives Foo.Core.dll; only ".dll" is lowercased, so the name
            // keeps its case.
            var modulePathFolder = Path.GetDirectoryName(modulePath);

            // The file is looked for only in the folder of this add-in's own assembly, and the
            // requested version and culture are not checked.
            var destinationPath = Path.Combine(modulePathFolder, filename);

            if (!File.Exists(destinationPath))
            {
                return null;
            }

            return System.Reflection.Assembly.LoadFrom(destinationPath);
        }

        /// <summary>
        /// Flags the host app as closing when one exists, and cancels the token source shared with
        /// ESW_DrawingSelection so work using it can stop.
        /// </summary>
        void ApplicationIsClosing(object sender, Autodesk.Revit.UI.Events.ApplicationClosingEventArgs e)
        {
            // make clean before close revit app.
            var hostApp = ClientApp.HostApp as RevitHostApp;
            if (hostApp != null)
            {
                hostApp.IsRevitClosing = true;  
            }

            // Cancel the async cancellation token before close.
            ESW_DrawingSelection.cancelThreadCancellation.Cancel();
        }

        /// <summary>
        /// bBinding true attaches the handlers and false detaches them; OnStartup calls it with the
        /// default and OnShutdown with false.
        /// </summary>
        private void BindingCommands(UIControlledApplication application, bool bBinding = true)
        {
            foreach (var cmdBindingInfo in PnIdCommandBindings)
            {
                // Unknown ids return null and are skipped.
                var rcId = RevitCommandId.LookupCommandId(cmdBindingInfo.CommandId);
                if (rcId == null)
                    continue;
                
                var pnidModelerCmdBinding = application.CreateAddInCommandBinding(rcId);
                if (pnidModelerCmdBinding == null)
                    continue;

                if (bBinding)
                {
                    // The method-group conversion of Invoke wraps the stored handler delegate.
                    // Because the list is static, the same delegate instance is wrapped again at
                    // shutdown, so the -= calls match these += calls by delegate equality.
                    pnidModelerCmdBinding.CanExecute += cmdBindingInfo.CanExecuteHandler.Invoke;
                    pnidModelerCmdBinding.Executed += cmdBindingInfo.ExecutedHandler.Invoke;
                }
                else
                {
                    pnidModelerCmdBinding.CanExecute -= cmdBindingInfo.CanExecuteHandler.Invoke;
                    pnidModelerCmdBinding.Executed -= cmdBindingInfo.ExecutedHandler.Invoke;
                }
            }
        }

        /// <summary>
        /// Value type holding one entry of PnIdCommandBindings: the command id name plus its
        /// CanExecute and Executed handlers.
        /// </summary>
        private struct CommandBindingInfo
        {
            public string CommandId { get; set; }
            public EventHandler<CanExecuteEventArgs> CanExecuteHandler { get; set; }
            public EventHandler<ExecutedEventArgs> ExecutedHandler { get; set; }
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            if (application.ControlledApplication.Product == ProductType.Vasari)
            {
                return Result.Succeeded;
            }
            
            TransferPnIDSettingsEventHandler.destroy();
            PnIDExternalEventHandlerManager.Instance.Destroy();

            application.ControlledApplication.DocumentOpened -= GlobalInfo.application_DocumentOpened;
            application.ControlledApplication.DocumentChanged -= GlobalInfo.application_DocumentChanged;
            application.ControlledApplication.DocumentClosed -= GlobalInfo.application_DocumentClosed;
            application.ControlledApplication.DocumentCreated -= GlobalInfo.application_DocumentCreated;

            // A new delegate over the same instance method compares equal, so this removes the
            // handler added at startup.
            application.ControlledApplication.FamilyLoadingIntoDocument -= new EventHandler<FamilyLoadingIntoDocumentEventArgs>(this.AppFamilyLoadingIntoDocument);
            application.ControlledApplication.FamilyLoadedIntoDocument -= new EventHandler<FamilyLoadedIntoDocumentEventArgs>(this.AppFamilyLoadedIntoDocument);

            application.ApplicationClosing -= new EventHandler<Autodesk.Revit.UI.Events.ApplicationClosingEventArgs>(this.ApplicationIsClosing);
            application.TransferringProjectStandards -= GlobalInfo.application_TransferringSettings;
            application.TransferredProjectStandards -= GlobalInfo.application_TransferSettings;
            application.ControlledApplication.DocumentSynchronizingWithCentral -= GlobalInfo.application_DocumentSyncingWithCenter;
            application.ControlledApplication.DocumentSynchronizedWithCentral -= GlobalInfo.application_DocumentSyncedWithCenter;
            
            application.DockableFrameVisibilityChanged -= GlobalInfo.AppDockableFrameVisibilityChanged;
            application.Idling -= GlobalInfo.application_OnIdling;
            Autodesk.Revit.AdWebServicesBase.GetInstance().RemoveObserver(LogoutObserver.GetInstance().GetId());

            PipePropertyUpdater.UnRegisterPipePropertyUpdater(application);
            AccessoryAndEquipmentPropertyUpdater.UnRegisterAccessoryAndEquipmentPropertyUpdater(application);
            // Detaches the command handlers through the same lookup path used at startup.
            BindingCommands(application, false);

            return Result.Succeeded;
        }

        /// <summary>
        /// The out argument is written on every call, but the document and flag are recorded only
        /// when the family is cached in settings.
        /// </summary>
        public void AppFamilyLoadingIntoDocument(object sender, FamilyLoadingIntoDocumentEventArgs args)
        {
            if (Utils.IsFamilyCachedInSettings(args.Document, args.FamilyName, out _sPnidClassName))
            {
                _doc = args.Document;
                _bFamilyCachedInSettings = true;
            }
        }

        public void AppFamilyLoadedIntoDocument(object sender, FamilyLoadedIntoDocumentEventArgs args)
        {
            // The loaded event is matched to the earlier loading event by document hash code; _doc
            // is non-null whenever the flag is set.
            if (_bFamilyCachedInSettings && args.Document.GetHashCode() == _doc.GetHashCode())
            {
                Utils.UpdateSettingsDataFromReloadFamily(args.Document, args.OriginalFamilyId, args.NewFamilyId, _sPnidClassName);
            }

            // State is cleared whether or not an update ran, so each loading event affects at most
            // the next loaded event.
            _bFamilyCachedInSettings = false;
            _doc = null;
            _sPnidClassName = null;
        }
    }
}

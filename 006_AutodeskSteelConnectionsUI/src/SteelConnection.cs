/*
 * Revit add-in entry point that, on startup, fills unit conversions, registers itself as the UI
 * proxy of SteelModelManager, registers commands, hooks Idling and ViewActivated, binds the
 * built-in steel assembly identify command and installs servers for three single-server external
 * services; OnShutdown removes the event handlers and commands again. The Idling handler passes
 * each open document to SteelModelManager.Instance.Idling and asks Revit to raise Idling again
 * promptly while work is pending. View activation and IUIProxy.DocStatusChanged both fan out
 * through the static DocStatusChanged event. The command binding and the context menu command both
 * expand the selection into steel assembly references inside a read-only fabrication transaction,
 * then replace the selection through AddReferencesToSelection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Events;

using Autodesk.SteelConnectionsUI.Commands;
using System.Linq;
using System.Diagnostics;
using Autodesk.SteelConnectionsDB;
using Autodesk.SteelConnectionsDB.Utils;
using Autodesk.Revit.Exceptions;
using RvtExternalService = Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.SteelConnectionsUI
{
    /// <summary>
    /// Implements both the Revit application interface and IUIProxy, so the instance that OnStartup
    /// hands to SteelModelManager also serves warnings, sketch-mode queries and document status
    /// forwarding.
    /// </summary>
    [Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual), Regeneration(RegenerationOption.Manual), Journaling(JournalingMode.UsingCommandData)]
    public class SteelConnection : IExternalApplication, IUIProxy
    {
        /// <summary>
        /// Holds the dynamically loaded structural analysis library; because it is dynamic, member
        /// calls on it are bound at run time.
        /// </summary>
        private static dynamic _analyzer;
        static bool _bAnalyzerLoaded = false;
        /// <summary>
        /// The getter tries to load at most once: _bAnalyzerLoaded is set after the first attempt
        /// even when LoadStructuralAnalysisLib returns null, so later reads then return null
        /// without another attempt.
        /// </summary>
        public static dynamic Analyser { get { if (_analyzer == null && !_bAnalyzerLoaded) LoadAnalyzer(); return _analyzer; } private set { _analyzer = value; } }

        static void LoadAnalyzer()
        {
            Analyser = Utils.LoadStructuralAnalysisLib();
            _bAnalyzerLoaded = true;
        }
        /// <summary>
        /// The add-ins locator is installed in the constructor, before OnStartup can run, using the
        /// folder of the host process executable.
        /// </summary>
        public SteelConnection()
        {
            InstallAddInsLocator();
        }
        private AddInId m_thisAppId = null;
        /// <summary>
        /// Each -= uses the same method group or call that OnStartup used, so it detaches exactly
        /// the handlers and commands attached there.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            // the following lines are included for correctly cleaning the earlier version of setting the UnitsTransform
            UnitsTransform.Clear();

            application.Idling -= Application_Idling;
            ExtCommands.UnRegisterCommands(application);
            application.ViewActivated -= Application_ViewActivated;

            return Result.Succeeded;
        }

        /// <summary>
        /// Replaces the active selection: element ids are cleared first so that only the given
        /// references remain selected, and both changes run inside a transaction named "Set
        /// Selection" that is started and committed here.
        /// </summary>
        internal static void AddReferencesToSelection(UIApplication uIApplication, List<Reference> references)
        {
            using (Transaction tx = new Transaction(uIApplication.ActiveUIDocument.Document, "Set Selection"))
            {
                tx.Start();
                uIApplication.ActiveUIDocument.Selection.SetElementIds(Array.Empty<ElementId>());
                uIApplication.ActiveUIDocument.Selection.SetReferences(references);
                tx.Commit();
            }
        }

        /// <summary>
        /// UIProxy is set before commands and event handlers are registered, so anything those
        /// handlers reach in SteelModelManager already has the proxy.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            m_thisAppId = application.ActiveAddInId;
            UnitsTransform.FillUnits();
            SteelModelManager.Instance.UIProxy = this;

            ExtCommands.RegisterCommands(application);
            application.ViewActivated += Application_ViewActivated;
            application.Idling += Application_Idling;

            // LookupCommandId yields null when no command with that name exists, in which case the
            // binding is skipped entirely.
            RevitCommandId commandId = RevitCommandId.LookupCommandId("ID_IDENTIFY_STEEL_ASSEMBLIES");
            if (null != commandId)
            {
                AddInCommandBinding assemblyBinding = application.CreateAddInCommandBinding(commandId);
                // The built-in command is enabled only for an editable project document, meaning
                // not read-only and not a family, with at least one selected reference; a sender
                // that is not a UIApplication disables it.
                assemblyBinding.CanExecute += (sender, e) =>
                {
                    var app = sender as UIApplication;
                    if (app == null)
                    {
                        e.CanExecute = false;
                        return;
                    }

                    var references = app.ActiveUIDocument.Selection.GetReferences();

                    e.CanExecute = ((CommandEventArgs)e).ActiveDocument != null
                        && !((CommandEventArgs)e).ActiveDocument.IsReadOnly
                        && !((CommandEventArgs)e).ActiveDocument.IsFamilyDocument
                        && references.Count > 0;
                };
                // Each selected reference is expanded by GetSteelAssemblyForReference into the
                // HashSet, which collapses duplicates when several picks belong to the same
                // assembly; the collected set becomes the new selection.
                assemblyBinding.Executed += (sender, e) =>
                {
                    var app = sender as UIApplication;
                    if (app == null) return;

                    var references = app.ActiveUIDocument.Selection.GetReferences();
                    HashSet<Reference> refs = new HashSet<Reference>();

                    // The read-only transaction is disposed before AddReferencesToSelection starts
                    // its own transaction.
                    using (FabricationReadOnlyTransaction tx = new FabricationReadOnlyTransaction(app.ActiveUIDocument.Document))
                    {
                        foreach (Reference reference in references)
                        {
                            app.ActiveUIDocument.Document.GetSteelAssemblyForReference(reference, refs);
                        }
                    }

                    AddReferencesToSelection(app, refs.ToList());
                };
            }

            // The context menu entry is added only when the EnableSteelAssemblies debug mode is
            // set.
            if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableSteelAssemblies"))
                application.RegisterContextMenu("Steel", new ContextMenuCreator());

            // Each of the three services follows the same pattern: fetch the built-in service, and
            // only if it is a SingleServerService add a new server and make it the active one; any
            // exception from adding or activating is discarded, so startup still returns
            // Succeeded.
            RvtExternalService.ExternalService modifyConnectionParamService = ExternalServiceRegistry.GetService(RvtExternalService.ExternalServices.BuiltInExternalServices.ModifyConnectionParametersService);
            if (modifyConnectionParamService != null)
            {
                if(modifyConnectionParamService is SingleServerService modifyServerParametersService)
                {
                    try
                    {
                        IExternalServer modCprServer = new ModifyConnectionParametersServer();
                        modifyConnectionParamService.AddServer(modCprServer);
                        modifyServerParametersService.SetActiveServer(modCprServer.GetServerId());
                    }
                    catch (Exception) { }
                }
            }

            RvtExternalService.ExternalService holeDefService = ExternalServiceRegistry.GetService(RvtExternalService.ExternalServices.BuiltInExternalServices.HoleDefinitionService);
            if (holeDefService != null)
            {
                if (holeDefService is SingleServerService holeDefSer)
                {
                    try
                    {
                        IExternalServer holeDefServer = new HoleDefinitionServer();
                        holeDefService.AddServer(holeDefServer);
                        holeDefSer.SetActiveServer(holeDefServer.GetServerId());
                    }
                    catch (Exception) { }
                }
            }

            RvtExternalService.ExternalService modifyConnectionRangesService = ExternalServiceRegistry.GetService(RvtExternalService.ExternalServices.BuiltInExternalServices.ModifyConnectionRangesService);
            if (modifyConnectionRangesService != null)
            {
                if (modifyConnectionRangesService is SingleServerService modifyConnectionRangesSer)
                {
                    try
                    {
                        IExternalServer modifyConnectionRangesServer = new ModifyConnectionRangesServer();
                        modifyConnectionRangesService.AddServer(modifyConnectionRangesServer);
                        modifyConnectionRangesSer.SetActiveServer(modifyConnectionRangesServer.GetServerId());
                    }
                    catch (Exception) { }
                }
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// The delegate to indicate any document status changed like activation, close etc. to be notified based on the event generated
        /// Pass null value to general status changed events like view activated, documentloaded etc.
        /// pass relevant EventsArgs instance while raising the event for state changed cases like DocumentActivatedEventArgs
        /// </summary>
        public delegate void DocumentStatusChanged(EventArgs? e = null);
        /// <summary>
        /// keep the event for document status changed like activation, close etc to be subscribed by the addins interested to know about the events
        /// Make sure this event is invoked when the view is activated by user operation, with the view reference passed
        /// </summary>
        public static event DocumentStatusChanged? DocStatusChanged;

        /// <summary>
        /// Visits every open document, not only the active one; Idling reports through its out flag
        /// whether deferred work is waiting, and SetRaiseWithoutDelay then asks Revit to raise
        /// Idling again without its usual delay.
        /// </summary>
        private void Application_Idling(object? sender, IdlingEventArgs e)
        {
            UIApplication uiApp = sender as UIApplication;
            Document revitDoc = null;
            DocumentSet revitDocs = uiApp.Application.Documents;
            using (DocumentSetIterator revitDocsIter = new DocumentSetIteratorForward(revitDocs))
            {
                while (revitDocsIter.MoveNext())
                {
                    // The iterator yields plain objects, so the as cast followed by the null check
                    // skips anything that is not a Document.
                    revitDoc = revitDocsIter.Current as Document;
                    if (revitDoc != null)
                    {
                        bool eventToExecutePending = false;

                        SteelModelManager.Instance.Idling(revitDoc, out eventToExecutePending);

                        //if Idling() return to TRUE that means there is pending eventexecution and
                        // so set the SetRaiseWithoutDelay
                        if (eventToExecutePending)
                        {
                            e.SetRaiseWithoutDelay();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// View activation is forwarded with no argument, so subscribers receive null; the modeless
        /// pages handler treats a null argument as a reason to close its dialog.
        /// </summary>
        private void Application_ViewActivated(object? sender, ViewActivatedEventArgs e)
        {
            DocStatusChanged?.Invoke();
        }
        /// <summary>
        /// Adds one "Select Steel Assembly" item that runs SelectSteelAssembly from this assembly's
        /// file and uses the same class to decide availability.
        /// </summary>
        public class ContextMenuCreator : Autodesk.Revit.UI.IContextMenuCreator
        {
            public void BuildContextMenu(Autodesk.Revit.UI.ContextMenu menu)
            {
                {
                    var item = new Autodesk.Revit.UI.CommandMenuItem("Select Steel Assembly", typeof(SelectSteelAssembly).FullName, typeof(SelectSteelAssembly).Assembly.Location);
                    item.SetAvailabilityClassName(typeof(SelectSteelAssembly).FullName);
                    menu.AddItem(item);
                }
            }
        }

        /// <summary>
        /// Command behind the context menu item; Execute repeats the selection expansion done by
        /// the command binding's Executed handler.
        /// </summary>
        [Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
        public class SelectSteelAssembly : IExternalCommand, IExternalCommandAvailability
        {
            public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
            {
                UIApplication uiApp = commandData.Application;

                // A null application fails the command before any selection is read.
                if (uiApp == null) { return Result.Failed; }

                var references = uiApp.ActiveUIDocument.Selection.GetReferences();
                HashSet<Reference> refs = new HashSet<Reference>();

                using (FabricationReadOnlyTransaction tx = new FabricationReadOnlyTransaction(uiApp.ActiveUIDocument.Document))
                {
                    foreach (Reference reference in references)
                    {
                        uiApp.ActiveUIDocument.Document.GetSteelAssemblyForReference(reference, refs);
                    }
                }

                AddReferencesToSelection(uiApp, refs.ToList());

                return Result.Succeeded;
            }

            /// <summary>
            /// Availability follows the selected categories: the item is offered when the selection
            /// includes connection plates, welds or profiles, and withheld otherwise.
            /// </summary>
            public bool IsCommandAvailable(UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
            {
                var references = applicationData.ActiveUIDocument.Selection.GetReferences();
                if (references.Count < 0)
                {
                    return false;
                }

                Document document = applicationData.ActiveUIDocument.Document;
                if (selectedCategories.Contains(Category.GetCategory(document, BuiltInCategory.OST_StructConnectionPlates)) ||
                    selectedCategories.Contains(Category.GetCategory(document, BuiltInCategory.OST_StructConnectionWelds)) ||
                    selectedCategories.Contains(Category.GetCategory(document, BuiltInCategory.OST_StructConnectionProfiles)))
                {
                    return true;
                }

                return false;
            }
        }
        private void InstallAddInsLocator()
        {
            UIAddInsLocator uiAddInsLocator = new UIAddInsLocator();
            uiAddInsLocator.InstallLocator(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName!));
        }

        /// <summary>
        /// Forwards a specific EventArgs to the same static event as view activation; the modeless
        /// handler keeps its dialog open only for a committed DocumentChangedEventArgs from the
        /// add-in's idling transactions.
        /// </summary>
        void IUIProxy.DocStatusChanged(EventArgs e)
        {
            DocStatusChanged?.Invoke(e);
        }

        /// <summary>
        /// Shows a modal warning task dialog with only a Close button; the extra text goes into
        /// MainContent only when it has non-whitespace content, and TitleAutoPrefix is off so the
        /// title appears exactly as given.
        /// </summary>
        public void DisplayWarning(string strTitle, string strWarning, string strAdditionalInfo = "")
        {
            using (var taskDialog = new Autodesk.Revit.UI.TaskDialog(strTitle))
            {
                taskDialog.MainInstruction = strWarning;
                if (!string.IsNullOrWhiteSpace(strAdditionalInfo))
                {
                    taskDialog.MainContent = strAdditionalInfo;
                }
                taskDialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                taskDialog.TitleAutoPrefix = false;
                taskDialog.CommonButtons = TaskDialogCommonButtons.Close;
                taskDialog.Show();
            }
        }
        public bool IsInSketchMode(Document doc)
        {
            return Autodesk.Revit.UI.BrowserUtility.IsInSketchMode(doc);
        }
    }
}

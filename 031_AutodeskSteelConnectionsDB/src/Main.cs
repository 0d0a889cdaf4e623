/*
 * Hooks the steel connections add-in into Revit's database application lifecycle. OnStartup
 * subscribes handlers to document and linked-resource events and registers a steel model callback
 * and library, a dynamic updater with its trigger, a connections provider and a force-provider
 * add-in; OnShutdown takes these registrations down again. The handlers share static flags on
 * SteelModelSyncState: the "-ing" events set DuringOpen, DuringClose or DuringLinkProjectOpen, and
 * the matching "-ed" events clear them. When a host or linked document opens, HandleDocumentOpened
 * loads its attached steel model if the document carries an external model id and runs its
 * upgraders. A graphics refresh is then requested for steel elements and for link instances that
 * still need reloading.
 */
using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Structure;
using System.Reflection;
using Autodesk.Revit.DB.Steel;
using Autodesk.SteelConnectionsDB.Utils;
using System.Linq;
using System.Collections.Generic;
using System.Threading;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// Revit creates one instance and calls OnStartup and OnShutdown on it; the instance fields
    /// carry state between separate event callbacks.
    /// </summary>
    public class Main : IExternalDBApplication
    {
        /// <summary>
        /// Counts linked files whose opening has begun but not finished. Example: link A nests link
        /// B, so opening A gives 1, opening B gives 2, B opened gives 1 (nothing done) and A opened
        /// gives 0, which runs the link processing once.
        /// </summary>
        private int _nestedLinkedFilesDepth = 0;
        /// <summary>
        /// Id recorded by DocumentClosing and compared in DocumentClosed; it stays -1 until the
        /// first close.
        /// </summary>
        int nDocClosingId = -1;

        public Main()
        {
            // Runs in the constructor, so the environment is set before OnStartup or any event
            // handler can run.
            HelperMethods.SetAddinEnvironment();
        }

        public ExternalDBApplicationResult OnStartup(ControlledApplication application)
        {
            ExtensionMethods.SetLanguageDependentData(application);
            // The application is stored before any handler is attached, so handlers that reach it
            // through ApplicationUtilities.App find it set.
            ApplicationUtilities.App = application;
            RvtExtWarnings.Register();

            // Creating, Opening and Closing set SyncState flags that the matching Created, Opened
            // and Closed handlers clear, so each pair has to be subscribed together.
            application.DocumentCreating += new EventHandler<Autodesk.Revit.DB.Events.DocumentCreatingEventArgs> (ControlledApplication_DocumentCreating);
            application.DocumentCreated += new EventHandler<Autodesk.Revit.DB.Events.DocumentCreatedEventArgs>(ControlledApplication_DocumentCreated);
            application.DocumentOpening += new EventHandler<Autodesk.Revit.DB.Events.DocumentOpeningEventArgs>(ControlledApplication_DocumentOpening);
            application.DocumentOpened += new EventHandler<DocumentOpenedEventArgs>(ControlledApplication_DocumentOpened);
            application.DocumentClosing += new EventHandler<Autodesk.Revit.DB.Events.DocumentClosingEventArgs>(ControlledApplication_DocumentClosing);
            application.DocumentSaving += new EventHandler<Autodesk.Revit.DB.Events.DocumentSavingEventArgs>(ControlledApplication_DocumentSaving);
            application.DocumentSavingAs += new EventHandler<Autodesk.Revit.DB.Events.DocumentSavingAsEventArgs>(ControlledApplication_DocumentSavingAs);
            application.DocumentSaved += new EventHandler<Autodesk.Revit.DB.Events.DocumentSavedEventArgs>(ControlledApplication_DocumentSaved);
            application.DocumentSavedAs += new EventHandler<Autodesk.Revit.DB.Events.DocumentSavedAsEventArgs>(ControlledApplication_DocumentSavedAs);
            application.DocumentChanged += new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(ControlledApplication_DocumentChanged);
            application.DocumentClosed += new EventHandler<Autodesk.Revit.DB.Events.DocumentClosedEventArgs>(ControlledApplication_DocumentClosed);
            application.LinkedResourceOpened += new EventHandler<Autodesk.Revit.DB.Events.LinkedResourceOpenedEventArgs>(ControlledApplication_LinkedResourceOpened);
            application.LinkedResourceOpening += new EventHandler<Autodesk.Revit.DB.Events.LinkedResourceOpeningEventArgs>(ControlledApplication_LinkedResourceOpening);
            application.DocumentSynchronizingWithCentral += new EventHandler<DocumentSynchronizingWithCentralEventArgs>(ControlledApplication_DocumentSynchronizingWithCentral);
            application.DocumentSynchronizedWithCentral += new EventHandler<DocumentSynchronizedWithCentralEventArgs>(ControlledApplication_DocumentSynchronizedWithCentral);

            // The external model callback and library are registered with Revit's steel model
            // manager, reached here through its fully qualified name; OnShutdown unregisters the
            // library.
            Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RegisterExtModelCallback(SteelModelManager.Instance.ExtModelCallback);
            Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RegisterExtModelLibrary(SteelModelLibrary.Instance);

            SteelModelDynamicUpdater steelModelDynamicUpdater = new SteelModelDynamicUpdater();
            // The updater is registered before AddTrigger because the trigger is attached by the
            // id of a registered updater.
            UpdaterRegistry.RegisterUpdater(steelModelDynamicUpdater);

            ElementFilter filter = ElementSelection.GetRevitElementsThatCanHaveCellFilter(true);
            // The trigger fires on any change, on deletion and on addition of elements that pass
            // the cell filter.
            ChangeType modifyChangeType = ChangeType.ConcatenateChangeTypes(Element.GetChangeTypeAny(), Element.GetChangeTypeElementDeletion());
            ChangeType triggerChangeType = ChangeType.ConcatenateChangeTypes(modifyChangeType, Element.GetChangeTypeElementAddition());
            UpdaterRegistry.AddTrigger(steelModelDynamicUpdater.GetUpdaterId(), filter, triggerChangeType);
            // Activator.CreateInstance on a known type builds the same object as new; the cast
            // requires StructuralConnectionsProvider to implement IStructuralConnectionsProvider.
            IStructuralConnectionsProvider connectionsProvider = (IStructuralConnectionsProvider)Activator.CreateInstance(typeof(StructuralConnectionsProvider));
            StructuralConnectionsProviderRegistry.RegisterConnectionsProvider(connectionsProvider);

            // Records the thread that runs OnStartup as the main thread.
            SteelModelManager.MainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            // In a process that is not the primary one, delayed calculation does not use the
            // out-of-process mechanism.
            if (!Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().IsPrimaryProcess())
            {
                SteelDwgSettingsManager.Instance.UsingOutOfProcessMechanismForDelayedCalculation = false;
                SteelDwgServices steelDwgServices = SteelDwgServices.Instance;
            }

            //subscribe to the ForceComputation command
            ForceProviderAddInManager.GetInstance().RegisterAddIn(new RevitForceProviderAddIn());

            // Startup reports success whatever LoadSATLink returns.
            LoadSATLink();

            return ExternalDBApplicationResult.Succeeded;
        }

        /// <summary>
        /// Loads an assembly from a fixed path below the application base directory and calls its
        /// static parameterless RegisterForceProvider by reflection. It returns true only when that
        /// call was made. A missing file, type or method gives false, and so does any exception,
        /// including one thrown by the invoked method.
        /// </summary>
        private static bool LoadSATLink()
        {
            var validLoad = false;

            try
            {
                // BaseDirectory normally ends with a separator, so GetDirectoryName only drops it:
                // "C:\\App\\" becomes "C:\\App".
                string addinPath = System.IO.Path.GetDirectoryName(System.AppContext.BaseDirectory);

                string robotLink = System.IO.Path.Combine(addinPath, @"Addins\DynamoForRevit\Revit\nodes\steel-pkg\bin", @"StructuralAnalysisResults.dll");
                if (System.IO.File.Exists(robotLink))
                {
                    Assembly loadedAssembly = Assembly.LoadFrom(robotLink);
                    if (null != loadedAssembly)
                    {
                        Type type = loadedAssembly.GetType("Dynamo.Applications.RobotForceProviderManager");
                        if (type != null)
                        {
                            MethodInfo methodInfo = type.GetMethod("RegisterForceProvider");
                            if (null != methodInfo)
                            {
                                // The null target and null argument list require
                                // RegisterForceProvider to be static and to take no parameters,
                                // otherwise Invoke throws and the catch turns this into false.
                                methodInfo.Invoke(null, null);
                                validLoad = true;
                            }
                        }
                    }
                }

            }
            catch (Exception) { }

            return validLoad;
        }

        /// <summary>
        /// Undoes the startup registrations: connections provider, dynamic updater, event handlers,
        /// external model library, the DWG services and the force-provider add-ins.
        /// </summary>
        public ExternalDBApplicationResult OnShutdown(ControlledApplication application)
        {
            // free the registered connection provider
            StructuralConnectionsProviderRegistry.UnregisterConnectionsProvider();

            // unregister dynamic updater
            UpdaterRegistry.UnregisterUpdater(SteelModelDynamicUpdater.UpdaterId);

            application.DocumentCreating -= ControlledApplication_DocumentCreating;
            application.DocumentCreated -= ControlledApplication_DocumentCreated;
            application.DocumentOpening -= ControlledApplication_DocumentOpening;
            // Removing a freshly built delegate works like removing the method group, because
            // delegate removal compares target and method.
            application.DocumentOpened -= new EventHandler<DocumentOpenedEventArgs>(ControlledApplication_DocumentOpened);
            application.DocumentClosing -= ControlledApplication_DocumentClosing;
            application.DocumentSaving -= ControlledApplication_DocumentSaving;
            application.DocumentSavingAs -= ControlledApplication_DocumentSavingAs;
            application.DocumentSaved -= ControlledApplication_DocumentSaved;
            application.DocumentSavedAs -= ControlledApplication_DocumentSavedAs;
            application.DocumentChanged -= ControlledApplication_DocumentChanged;
            application.LinkedResourceOpened -= ControlledApplication_LinkedResourceOpened;
            application.LinkedResourceOpening -= ControlledApplication_LinkedResourceOpening;
            application.DocumentSynchronizingWithCentral -= ControlledApplication_DocumentSynchronizingWithCentral;
            application.DocumentSynchronizedWithCentral -= ControlledApplication_DocumentSynchronizedWithCentral;

            Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().UnregisterExtModelLibrary();
            SteelDwgServices.Stop();
            ForceProviderAddInManager.GetInstance().Clean();
            return ExternalDBApplicationResult.Succeeded;
        }

        /// <summary>
        /// Before a Save As, only the UI proxy is told that the document status changed.
        /// </summary>
        void ControlledApplication_DocumentSavingAs(object sender, Autodesk.Revit.DB.Events.DocumentSavingAsEventArgs e)
        {
            if (SteelModelManager.Instance.UIProxy != null)
            {
                SteelModelManager.Instance.UIProxy.DocStatusChanged(null);
            }
        }

        void ControlledApplication_DocumentSaving(object sender, Autodesk.Revit.DB.Events.DocumentSavingEventArgs e)
        {
            if (SteelModelManager.Instance.UIProxy != null)
            {
                SteelModelManager.Instance.UIProxy.DocStatusChanged(null);
            }
        }

        /// <summary>
        /// After a Save As, model analytics are collected for the saved document when one is given.
        /// </summary>
        void ControlledApplication_DocumentSavedAs(object sender, Autodesk.Revit.DB.Events.DocumentSavedAsEventArgs e)
        {
            var doc = e.Document;
            if (doc != null)
            {
                SteelModelCallback.CollectModelDataAnalytics(doc);
            }
        }

        void ControlledApplication_DocumentSaved(object sender, Autodesk.Revit.DB.Events.DocumentSavedEventArgs e)
        {
            var doc = e.Document;
            if (doc != null)
            {
                SteelModelCallback.CollectModelDataAnalytics(doc);
            }
        }

        void ControlledApplication_DocumentSynchronizedWithCentral(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
        }

        /// <summary>
        /// Before synchronizing with central, the document's attached steel model is saved.
        /// </summary>
        void ControlledApplication_DocumentSynchronizingWithCentral(object sender, DocumentSynchronizingWithCentralEventArgs e)
        {
            var doc = e.Document;
            SteelModelManager.Instance.SaveAttachedModel(doc);
        }

        /// <summary>
        /// Closes the attached models of the document's linked projects first and then the
        /// document's own, and drops its sync state. DuringClose is set even when the document had
        /// no state; DocumentClosed clears it.
        /// </summary>
        void ControlledApplication_DocumentClosing(object sender, Autodesk.Revit.DB.Events.DocumentClosingEventArgs e)
        {
            if (SteelModelManager.Instance.UIProxy != null)
            {
                SteelModelManager.Instance.UIProxy.DocStatusChanged(null);
            }
            nDocClosingId = e.DocumentId;
            var doc = e.Document;
            if (doc != null && SteelModelSyncState.HasStateFor(doc))
            {
                var linkedInstances = SteelModelSyncState.Instance(doc).GetLinkedProjects();
                foreach(var instance in linkedInstances)
                {
                    SteelModelManager.Instance.CloseAttachedModel(instance);
                }
                SteelModelManager.Instance.CloseAttachedModel(e.Document);
                SteelModelSyncState.Remove(e.Document);
            }
            SteelModelSyncState.DuringClose = true;
        }

        /// <summary>
        /// Clears DuringClose and asserts that this close event carries the same id as the last
        /// closing event, which holds only if closing and closed events for different documents do
        /// not interleave.
        /// </summary>
        void ControlledApplication_DocumentClosed(object sender, Autodesk.Revit.DB.Events.DocumentClosedEventArgs e)
        {
            int nDocClosedId = e.DocumentId;
            SteelModelSyncState.DuringClose = false;
            SCAssert.Assert(nDocClosedId == nDocClosingId, "Wrong assumption about documents closing events order. Could we have a bug because of this?");
        }

        /// <summary>
        /// DuringOpen stays true until DocumentOpened resets it.
        /// </summary>
        void ControlledApplication_DocumentOpening(object sender, Autodesk.Revit.DB.Events.DocumentOpeningEventArgs e)
        {
            if (SteelModelManager.Instance.UIProxy != null)
            {
                SteelModelManager.Instance.UIProxy.DocStatusChanged(null);
            }
            SteelModelSyncState.DuringOpen = true;
        }

        /// <summary>
        /// A new document is treated like an opened one: DuringOpen is set here and cleared in
        /// DocumentCreated.
        /// </summary>
        void ControlledApplication_DocumentCreating(object sender, Autodesk.Revit.DB.Events.DocumentCreatingEventArgs e)
        {
            if (SteelModelManager.Instance.UIProxy != null)
            {
                SteelModelManager.Instance.UIProxy.DocStatusChanged(null);
            }
            SteelModelSyncState.DuringOpen = true;
        }

        /// <summary>
        /// The UI proxy gets the event arguments here, unlike the other handlers, which pass null.
        /// </summary>
        void ControlledApplication_DocumentChanged(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs e)
        {
            if (SteelModelManager.Instance.UIProxy != null)
            {
                SteelModelManager.Instance.UIProxy.DocStatusChanged(e);
            }

            var doc = e.GetDocument();
            var docAttachments = SteelModelManager.Instance.GetAttachments(doc);
            // Only documents with attached steel data are processed further.
            if (docAttachments != null)
            {
                SteelModelSyncState.Instance(doc).ClearChangesFromAS();
                // A cancelled transaction drops the pending undo tasks; any other operation
                // refreshes the graphics of Revit elements after the undo or redo.
                if(Autodesk.Revit.DB.Events.UndoOperation.TransactionCanceled == e.Operation)
                {
                    docAttachments.GetUndoInfo().ClearPendingTasksQueue();
                }
                else
                {
                    docAttachments.GetUndoInfo().UpdateRvtElementsGraphicsAfterUndoRedo(doc);
                }
                if (SteelDwgSettingsManager.Instance.EnableAudit)
                {
                    AuditHelper.CheckCurrentModel(doc);
                }
            }
        }

        /// <summary>
        /// Registers sync state for an opened or created document and, when it carries a non-blank
        /// external model id, loads its attached model with flavour Ast2Ext and runs its upgraders.
        /// Upgraders are cleared at the end in either case, which also covers documents without an
        /// external model.
        /// </summary>
        private void HandleDocumentOpened(Document doc)
        {
            if (SteelModelManager.Instance.UIProxy != null)
            {
                SteelModelManager.Instance.UIProxy.DocStatusChanged(null);
            }

            if (doc != null)
            {
                SteelModelSyncState.DocumentOpened(doc);
                var modelInfo = SteelModelInfo.Instance(doc);
                if (modelInfo != null)
                {
                    string extModelId = modelInfo.ExtModelId;
                    if (!String.IsNullOrWhiteSpace(extModelId))
                    {
                        SteelModelManager.Instance.LoadAttachedModel(doc, SteelModelFlavour.Ast2Ext, 0);
                        RequestUpgradeForSteelElements(doc);
                    }
                }

                var soDi = SteelModelSyncState.Instance(doc);
                if (soDi != null)
                {
                    soDi.ClearUpgraders(doc);
                }
            }
        }

        /// <summary>
        /// Builds the ids to redraw: connection ids flagged for refresh plus Revit ids mapped from
        /// the flagged steel element GUIDs, where a GUID that maps to InvalidElementId is left out.
        /// Linked instances that still need reloading are passed alongside. The sub-element caches
        /// for those GUIDs are cleared before the update request, and the refresh list is emptied
        /// after it. Without attachments only the link instances are updated.
        /// </summary>
        private void RequestGraphicUpdateForTemporaryDisabledSteelElements(Document doc)
        {
            var soDi = SteelModelSyncState.Instance(doc);
            if (soDi != null)
            {
                var soDaDocAttachments = SteelModelManager.Instance.GetAttachments(doc);
                if (soDaDocAttachments != null)
                {
                    var relevantRevitLink = soDaDocAttachments.RevitLink;
                    if (relevantRevitLink != null)
                    {
                        HashSet<System.Guid> elementsRequiringRefresh = soDi.GetElementIdsRequiringRefresh();
                        HashSet<ElementId> rvtIds = new HashSet<ElementId>();
                        rvtIds.UnionWith(soDi.GetConnectionIdsRequiringRefresh());
                        // Example: three flagged GUIDs of which one has no Revit element give two
                        // ids here.
                        rvtIds.UnionWith(elementsRequiringRefresh.Select(x => relevantRevitLink.GetRevitId(x)).Where(eId => eId != ElementId.InvalidElementId));
                        HashSet<ElementId> elementsForUpdate = GetRevitLinkInstanceIdsForGraphicalUpdate(doc);
                        Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().ClearSubElementsCacheForExternalEntities(doc, elementsRequiringRefresh.ToList());

                        if (soDaDocAttachments != null)
                        {
                            soDaDocAttachments.SubelementsInfo.Reset(elementsRequiringRefresh);
                        }

                        Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(doc, rvtIds, elementsForUpdate);
                        soDi.ClearElementsRequiringRefresh();
                    }
                }
                else
                {
                    HashSet<ElementId> elementsForUpdate = GetRevitLinkInstanceIdsForGraphicalUpdate(doc);
                    Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(doc, new HashSet<ElementId>(), elementsForUpdate);
                }
            }
            else
            {
                SCAssert.Assert(false, "This should never happen");
            }
        }

        /// <summary>
        /// Runs each registered upgrader that has a method on the document. After each run the
        /// recorded changes and the attachment's ModelChanges are discarded, so upgrade edits are
        /// not kept as pending model changes. The upgrader list is then cleared.
        /// </summary>
        private void RequestUpgradeForSteelElements(Document doc)
        {
            var soDi = SteelModelSyncState.Instance(doc);
            SCAssert.Assert(soDi != null, "This should never happen");
            var soDaDocAttachments = SteelModelManager.Instance.GetAttachments(doc);
            if (soDaDocAttachments != null)
            {
                var upgraders = soDi.GetUpgraders(doc);
                if (upgraders != null)
                {
                    foreach (System.Guid upgraderId in upgraders)
                    {
                        var upgrader = SteelModelSyncState.GetUpgraderMethod(upgraderId);
                        if (upgrader != null)
                        {
                            upgrader(doc);
                            SteelDwgServices.Instance.Changes.ClearChanges(doc);
                            soDaDocAttachments.ModelChanges = null;
                        }
                    }
                    soDi.ClearUpgraders(doc);
                }
            }
        }

        /// <summary>
        /// Selects link instances whose linked document has an external model but no attachments
        /// yet and still contains relevant Revit elements; these need a graphical reload.
        /// </summary>
        private HashSet<ElementId> GetRevitLinkInstanceIdsForGraphicalUpdate(Document hostDoc)
        {
            HashSet<ElementId> reloadSet = new HashSet<ElementId>();
            var linkedInstances = GetOpenedRevitLinkInstances(hostDoc);
            if (linkedInstances != null)
            {
                foreach (RevitLinkInstance linkedInstance in linkedInstances)
                {
                    Document linkedDoc = linkedInstance.GetLinkDocument();
                    if (linkedDoc != null)
                    {
                        SteelAttDocument linkedDocAttachments = SteelModelManager.Instance.GetAttachments(linkedDoc);
                        if(linkedDocAttachments == null && ElementSelection.GetNumberOfRelevantRevitElements(linkedDoc) > 0 )
                        {
                            reloadSet.Add(linkedInstance.Id);
                        }
                    }
                }
            }
            return reloadSet;
        }

        /// <summary>
        /// Returns the link instances in the host whose linked document is loaded and has a
        /// non-blank external model id; unloaded links, whose GetLinkDocument is null, are skipped.
        /// </summary>
        private List<RevitLinkInstance> GetOpenedRevitLinkInstances(Document hostDoc)
        {
            List<RevitLinkInstance> linkedInstances = new List<RevitLinkInstance>();
            FilteredElementCollector collector = new FilteredElementCollector(hostDoc);

            if (collector == null)
            {
                return linkedInstances;
            }
            collector.OfClass(typeof(Autodesk.Revit.DB.RevitLinkInstance));

            // An empty collector returns the empty list without casting.
            if (collector.Count<Element>() > 0)
            {
                // there are some revit links, check them for advance steel presence
                var linkInstancesList = collector.Cast<RevitLinkInstance>().ToList<RevitLinkInstance>();
                foreach (var inst in linkInstancesList)
                {
                    if (inst != null)
                    {
                        var linkedDoc = inst.GetLinkDocument();
                        if (linkedDoc != null)
                        {
                            var modelInfo = SteelModelInfo.Instance(linkedDoc);
                            if (modelInfo != null)
                            {
                                string extModelId = modelInfo.ExtModelId;
                                if (!String.IsNullOrWhiteSpace(extModelId))
                                {
                                    linkedInstances.Add(inst);
                                }
                            }
                        }
                    }
                }
            }
            return linkedInstances;
        }
        /// <summary>
        /// For each link instance whose document has no attachments yet, marks the instance for
        /// reload if it has relevant elements, flushes warnings and runs the same open handling as
        /// a host document. Each linked document's state then learns the instance and leaves the
        /// SCH upgrade phase. Several instances of one link can share a document, so later ones may
        /// find attachments already present and skip the load.
        /// </summary>
        private HashSet<ElementId> HandleLinkedDocsOpened(List<RevitLinkInstance> linkedInstances)
        {
            HashSet<ElementId> reloadSet = new HashSet<ElementId>();
            foreach(RevitLinkInstance inst in linkedInstances)
            {
                var linkedDoc = inst.GetLinkDocument();

                var linkedDocAttachments = SteelModelManager.Instance.GetAttachments(linkedDoc);
                if (linkedDocAttachments == null)
                {
                    if ( ElementSelection.GetNumberOfRelevantRevitElements(linkedDoc) > 0)
                    {
                        reloadSet.Add(inst.Id);
                    }
                    SteelElementProperties.FlushWarnings(linkedDoc, true);
                    HandleDocumentOpened(linkedDoc);
                }
                var linkedDocDelState = SteelModelSyncState.Instance(linkedDoc);
                if (linkedDocDelState != null)
                {
                    linkedDocDelState.AddRevitLinkInstance(inst);
                    linkedDocDelState.DuringSCHUpgrade = false;
                }
            }
            return reloadSet;
        }

        /// <summary>
        /// Exceptions from the open handling are asserted, not rethrown, so the flag resets below
        /// run after both success and failure.
        /// </summary>
        void ControlledApplication_DocumentOpened(object sender, Autodesk.Revit.DB.Events.DocumentOpenedEventArgs e)
        {
            try
            {
                if (e.Status == Autodesk.Revit.DB.Events.RevitAPIEventStatus.Succeeded)
                {
                    HandleDocumentOpened(e.Document);
                }
                else
                {
                    // A failed open may leave entries for documents that no longer exist; these
                    // are purged from attachments and states.
                    SteelModelManager.Instance.RemoveInvalidAttachementsEntries();
                    SteelModelSyncState.RemoveInvalidStatesEntries();
                }
            }
            catch (System.Exception ex)
            {
                SCAssert.Assert(false, ex);
            }

            // The flags are cleared before the graphics update so that the update runs outside the
            // open phase.
            SteelModelSyncState.DuringOpen = false;
            SteelModelSyncState.ResetStateForDocBeingOpened(false);
            if (e.Document != null)
            {
                SteelModelSyncState.Instance(e.Document).DuringSCHUpgrade = false;
            }
            if (e.Status == Autodesk.Revit.DB.Events.RevitAPIEventStatus.Succeeded)
            {
                RequestGraphicUpdateForTemporaryDisabledSteelElements(e.Document);
                if (SteelDwgSettingsManager.Instance.EnableAudit)
                {
                    AuditHelper.CheckCurrentModel(e.Document);
                }
            }
        }

        /// <summary>
        /// Mirrors DocumentOpened, but calls HandleDocumentOpened regardless of status and has no
        /// purge branch for a failed creation.
        /// </summary>
        void ControlledApplication_DocumentCreated(object sender, Autodesk.Revit.DB.Events.DocumentCreatedEventArgs e)
        {
            try
            {
                HandleDocumentOpened(e.Document);
            }
            catch (System.Exception ex)
            {
                SCAssert.Assert(false, ex);
            }
            SteelModelSyncState.DuringOpen = false;
            SteelModelSyncState.ResetStateForDocBeingOpened(false);
            if (e.Document != null)
            {
                SteelModelSyncState.Instance(e.Document).DuringSCHUpgrade = false;
            }
            if (e.Status == Autodesk.Revit.DB.Events.RevitAPIEventStatus.Succeeded)
            {
                RequestGraphicUpdateForTemporaryDisabledSteelElements(e.Document);
                if (SteelDwgSettingsManager.Instance.EnableAudit)
                {
                    AuditHelper.CheckCurrentModel(e.Document);
                }
            }
        }
        /// <summary>
        /// Work happens only when the outermost linked file has finished opening. Links are
        /// processed only on success with a document; the graphical update is skipped while a host
        /// open is still in progress or when no instance needs reloading. The audit runs whatever
        /// the status.
        /// </summary>
        void ControlledApplication_LinkedResourceOpened(object sender, Autodesk.Revit.DB.Events.LinkedResourceOpenedEventArgs e)
        {
            _nestedLinkedFilesDepth--;
            if(_nestedLinkedFilesDepth == 0)
            {
                List<RevitLinkInstance> linkedInstances = null;
                HashSet<ElementId> reloadSet = null;
                if (e.Status == Autodesk.Revit.DB.Events.RevitAPIEventStatus.Succeeded && e.Document != null)
                {
                    linkedInstances = GetOpenedRevitLinkInstances(e.Document);
                    reloadSet = HandleLinkedDocsOpened(linkedInstances);
                }
                SteelModelSyncState.DuringLinkProjectOpen = false;
                SteelModelSyncState.ResetStateForDocBeingOpened(true);
                if (e.Status == Autodesk.Revit.DB.Events.RevitAPIEventStatus.Succeeded
                    && !SteelModelSyncState.DuringOpen
                    && reloadSet != null && reloadSet.Count > 0)
                {
                    Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(
                                                                        e.Document,
                                                                        new HashSet<ElementId>(), //host doc has to be handled as well as modifed project changed event invokationd didn't happen
                                                                        reloadSet);
                }

                if (SteelDwgSettingsManager.Instance.EnableAudit)
                {
                    AuditHelper.CheckCurrentModel(e.Document);
                }
            }
        }

        /// <summary>
        /// Marks that a link is opening and adds one nesting level, which LinkedResourceOpened
        /// takes back.
        /// </summary>
        void ControlledApplication_LinkedResourceOpening(object sender, Autodesk.Revit.DB.Events.LinkedResourceOpeningEventArgs e)
        {
            SteelModelSyncState.DuringLinkProjectOpen = true;
            _nestedLinkedFilesDepth++;
        }
    }
}

/*
 * Tracks the open Revit project documents and gives each one a modeler context, keyed by the
 * document's hash code, in response to Revit application and UI events. When a document is created
 * or opened, the handlers record it, upgrade its stored data and, if it has an associated project
 * id or the dockable window is showing, check entitlement and open that project. Opening a project
 * sets up a fresh modeler view model, binds it to the dockable page and starts a syncer or a
 * fetcher. Closing a document stops both and drops its context. Sync-with-central,
 * document-change, view-activation and pane-visibility handlers keep the associated project, part
 * mapping status and viewer page in step with the active document. Every member is static, so all
 * handlers share s_uiApplication, s_CurrentDoc, m_docOfLastView, s_allDocuments,
 * s_accociatedPnIdProject and s_transferItems.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Exceptions;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Collections.Generic;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Plumbing;
using RevitModelingHost.ViewModels;
using RevitModelingHost.RevitHelpers;

using RevitModelingHost.Resources;
using Autodesk.ProcessPower.ProjectManagerUI;

using DocumentDict = System.Collections.Generic.Dictionary<int, Autodesk.Revit.DB.Document>;
using PnIDModeler;
using PnIDModeler.Models;
using PnIDModeler.ViewModels;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Linq;

namespace RevitModelingHost
{
    /// <summary>
    /// Only static members, so one set of fields serves every document and event for the whole
    /// session.
    /// </summary>
    public class GlobalInfo
    {
        #region class members

        /// <summary>
        /// s_UIApplication the host Revit application instance
        /// </summary>
        public static UIApplication s_UIApplication
        {
            get { return s_uiApplication; }
            // Needs a non-null value, because it reads value.Application to hand the application
            // to the PnIDWaypoint singleton each time it is assigned.
            set
            {
                s_uiApplication = value;
                PnIDModeler.Models.PnIDWaypoint.Instance.setApplication(value.Application);
            }
        }
        /// <summary>
        /// A fixed Guid keeps this failure definition id the same in every session.
        /// </summary>
        public static readonly FailureDefinitionId MiniWarningId = new FailureDefinitionId(new Guid("5E921338-A450-4D5B-B4D5-9B253793E0F4"));
        public static readonly FailureDefinitionId SchemaLostWarningId = new FailureDefinitionId(new Guid("C4D04A2A-EFD8-4112-B1A7-F74BC99BA3B2"));
        /// <summary>
        /// Public backing field; writing it directly skips the waypoint update done by the
        /// s_UIApplication setter.
        /// </summary>
        public static UIApplication s_uiApplication = null;



        /// <summary>
        /// s_CurrentDoc the last activated document (most likely the last activated view's document)
        /// </summary>
        public static Document CurrentDoc
        {
            get { return s_CurrentDoc; }
            set
            {
                s_CurrentDoc = value;
            }
        }
        /// <summary>
        /// Backing field for CurrentDoc; Application_ViewActivated sets it and
        /// application_DocumentClosed clears it, and getActiveDocument reads it.
        /// </summary>
        private static Document s_CurrentDoc = null;
        /// <summary>
        /// Project documents that are open, keyed by GetHashCode(), the same key used for modeler
        /// contexts; family documents are never added.
        /// </summary>
        private static DocumentDict s_allDocuments = new DocumentDict();
        /// <summary>
        /// Document of the last activated view; DocumentClosing compares it with the active
        /// document to decide whether to refresh.
        /// </summary>
        private static Document m_docOfLastView = null;
        /// <summary>
        /// Returns null for a hash code that is not registered, for example after the document has
        /// closed.
        /// </summary>
        internal static Document getDocument(int docHashCode)
        {
            if (s_allDocuments.ContainsKey(docHashCode))
            {
                return s_allDocuments[docHashCode];
            }
            return null;
        }

        /// <summary>
        /// Get, set and remove all pass doc.GetHashCode() as the context key; with a null doc, get
        /// returns null and set and remove do nothing.
        /// </summary>
        public static PnIDModeler.Models.PnIdModelerContext GetPnIDModelerContext(Document doc)
        {
            if (doc != null)
                return PnIDModeler.Models.PnIdModelerContext.getPnIDModelerContext(doc.GetHashCode());
            return null;
        }
        public static void SetPnIDModelerContext(Document doc, PnIDModeler.Models.PnIdModelerContext context)
        {
            if (doc != null)
            {
                PnIDModeler.Models.PnIdModelerContext.setPnIDModelerContext(doc.GetHashCode(), context);
            }
        }
        public static void RemovePnIDModelerContext(Document doc)
        {
            if (doc != null)
            {
                PnIDModeler.Models.PnIdModelerContext.removePnIDModelerContext(doc.GetHashCode());
            }
        }

        /// <summary>
        /// Null and family documents are ignored. A project document is registered under its hash
        /// code before its data is upgraded and its project opened.
        /// </summary>
        public static void application_DocumentCreated(object sender, DocumentCreatedEventArgs e)
        {
            Document doc = e.Document;
            if (doc == null)
                return;

            if (doc.IsFamilyDocument)
                return;

            s_allDocuments[doc.GetHashCode()] = doc;

            UpgradeDataStorageAndOpenAssociatedPnIdProject(doc);
        }

        /// <summary>
        /// Works the same as the created handler; a later open under the same hash code replaces
        /// the earlier entry.
        /// </summary>
        public static void application_DocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            Document doc = e.Document;
            if (doc == null)
                return;

            if (doc.IsFamilyDocument)
                return;

            s_allDocuments[doc.GetHashCode()] = doc;

            UpgradeDataStorageAndOpenAssociatedPnIdProject(doc);
        }

        static void UpgradeDataStorageAndOpenAssociatedPnIdProject(Document doc)
        {
            // Always upgrade P&ID Data storage first
            PnIDDataStorageUtils.UpgradeDataStorage(doc);

            // If current doc has associated PnId project, the user must have loged-on
            string strPnIdProjectId = PnIDDataStorageUtils.GetAssociatedProjectIdData(doc);

            // Goes on only when the document names an associated project or the dockable window is
            // already showing; when neither holds, no context is created.
            if (string.IsNullOrEmpty(strPnIdProjectId) && !DockableWindowUtils.IsDockableWindowVisible(s_UIApplication))
                return;

            // The entitlement check runs off the UI thread, and the handler waits for it, so the
            // Revit API calls below still run inside the host's event, which they require.
            var result = Task.Run(() =>
            {
                return ClientApp.HostApp.HasEntitlement();
            }).Result;

            // Without entitlement the method stops before any context is created, so the change
            // and idle handlers ignore this document.
            if (!result)
                return;

            // A new context is created before the project is opened, so openAssociatedPnIdProject
            // and later handlers find one under this hash code.
            PnIDModeler.Models.PnIdModelerContext context = PnIDModeler.Models.PnIdModelerContext.createPnIDModelerContext(doc.GetHashCode());
            
            // bUserOpen is false, so a fetcher starts instead of a syncer and the dockable window
            // is not forced open.
            openAssociatedPnIdProject(doc, false);

        }
      

        /// <summary>
        /// Returns false when projectinfo has an empty Id or the commit does not reach Committed.
        /// Returns true once the new association is saved and the project is opened as a user
        /// action. Expects a modeler context to exist for doc already, since the context is used
        /// without a null check.
        /// </summary>
        public static bool changeAssociatedPnIdProject(Document doc, CloudDocProject projectinfo, bool bKeepSettingData)
        {
          
            string projectRegion = projectinfo.Region;
            string projectId = projectinfo.Id;
            string projectName = projectinfo.Name;
            if (!string.IsNullOrEmpty(projectId))
            {
                string strTransactioName = Resources.ResourceMain.UpdateProjectInfo;
                using (Transaction transaction = new Transaction(doc, strTransactioName))
                {
                    // Clearing the old storages, setting them up again and writing the new project
                    // info all happen inside this one transaction, so they commit together.
                    transaction.Start();

                    // bKeepSettingData decides whether the settings storage survives the project
                    // change.
                    PnIDDataStorageUtils.ClearDataStoragesOnPnIdProjectChanged(doc, bKeepSettingData);
                    PnIDDataStorageUtils.SetupDataStoragesOnDocumentOpened(doc);

                    PnIDModeler.Models.PnIdModelerContext modelerCtx = PnIDModeler.Models.PnIdModelerContext.getPnIDModelerContext(doc.GetHashCode());
                    PnIDModeler.Models.PnIDKey projectIdkey = PnIDModeler.Models.PnIDKey.NewProjectIdKey(projectId);
                    modelerCtx.SelectedProject = projectinfo;
                    // The drawing list for this project key is built only on the first visit;
                    // later calls reuse the cached list.
                    if (modelerCtx.getDrawingInfoList(projectIdkey) == null)
                    {
                        // invaidate the cache if  project key havent been cached before.
                        modelerCtx.createDrawingInfoListCache(projectRegion, projectIdkey);
                    }
                    // Stays empty when the project has no drawings; otherwise it takes the
                    // thumbnail of the first drawing in the list.
                    string strThumbnailImageString = "";
                    if (modelerCtx.getDrawingInfoList(projectIdkey) != null && modelerCtx.getDrawingInfoList(projectIdkey).Count > 0)
                    {
                        DrawingInfoViewModel drawingViewMode = modelerCtx.getDrawingInfoList(projectIdkey)[0];

                        strThumbnailImageString = drawingViewMode.ThumbnailImageString;
                    }


                    try
                    {
                        PnIDDataStorageUtils.SetAssociatedProjectInfoData(doc, projectRegion, projectId, projectName, strThumbnailImageString);
                        // commit the transaction in order to create the element
                        TransactionStatus status = transaction.Commit();

                        if (status == TransactionStatus.Committed)
                        {
                            // bUserOpen is true, so the syncer starts and the dockable window is
                            // shown if it is hidden.
                            openAssociatedPnIdProject(doc,true);
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                        // The exception propagates; leaving the using block disposes the
                        // transaction, which in the Revit API rolls back one that is still
                        // started.
                        throw;
                    }
                }
            }

            return false;

        }

        /// <summary>
        /// Returns the opened project info, or null when doc is null, when no project could be
        /// opened, or when an associated project exists but the user is logged out or the login has
        /// expired. In that last case the view models are left untouched. With no associated
        /// project, it goes on even when logged out and shows page 2.
        /// </summary>
        public static CloudDocProject openAssociatedPnIdProject(Document doc, bool bUserOpen=true)
        {
            if (doc == null)
                return null;

            CloudDocProject projectInfo = null;
            //Open PnId project
            string strAssociatedRegion = PnIDDataStorageUtils.GetAssociatedProjectRegion(doc);
            string strAssociatedProject = PnIDDataStorageUtils.GetAssociatedProjectIdData(doc);
            Autodesk.Revit.AdWebServicesBase awsBase = Autodesk.Revit.AdWebServicesBase.GetInstance();

            if (!awsBase.IsLoggedIn() || awsBase.IsLoginExpired())
            {
                //If already associated PnID project, no need to login
                if (!string.IsNullOrEmpty(strAssociatedProject))
                {
                    return null;
                }
            }

            if (!string.IsNullOrEmpty(strAssociatedProject))
            {
                // Opens the project stored in the document, using its region and id.
                projectInfo = P360OpenProjectDialogViewModel.OpenPnIdProject(strAssociatedRegion, strAssociatedProject, false);
            }
            // Each call replaces the shared modeler view model with a fresh one, so earlier page
            // state is dropped.
            PnIDModeler.ClientApp.ModelerViewModel = new ESWViewModel();
            if (null != projectInfo)
            {
                PnIDModeler.Models.PnIdModelerContext context = PnIDModeler.Models.PnIdModelerContext.getPnIDModelerContext(doc.GetHashCode());
                // Creates the context when none exists, for example when the user opens a project
                // on a document that was never set up.
                if (context == null)
                {
                    context = PnIDModeler.Models.PnIdModelerContext.createPnIDModelerContext(doc.GetHashCode());
                }
                ((PnIDModeler.ViewModels.ModelingViewModel)PnIDModeler.ClientApp.ModelerViewModel).SelectedProject = projectInfo;
                context.SelectedProject = projectInfo;
                PnIDInterop.DockableMainWindow.DockableMainPage.DataContext = PnIDModeler.ClientApp.ModelerViewModel;

                if (PnIDModeler.ClientApp.ModelerViewModel != null)
                {
                    PnIDModeler.ClientApp.ModelerViewModel.SetCurrentPageByIndex(3);
                }
                // A user-initiated open starts the syncer; an automatic open, such as one after
                // document open or sync, starts the fetcher instead.
                if (bUserOpen)
                {
                    PnIdProjectSyncer.startSyncer(doc);
                }
                else
                {
                    PnIdProjectFetcher.startFetcher(doc, true);
                }
                // Activate the dockable window
                bool bVisible = DockableWindowUtils.IsDockableWindowVisible(s_UIApplication);
                // Only a user open shows a hidden window. If the window is already visible it is
                // just refreshed, and an automatic open leaves a hidden window hidden.
                if (bUserOpen && !bVisible)
                {
                    DockableWindowUtils.ShowDockableWindow(s_UIApplication);
                }else if (bVisible)
                {
                    PnIDModeler.ClientApp.InvalidateView();
                }
            }
            else
            {
                // User hasn't open or select any project in P360
                PnIDModeler.ClientApp.ModelerViewModel.SetCurrentPageByIndex(2);
                PnIDInterop.DockableMainWindow.DockableMainPage.DataContext = PnIDModeler.ClientApp.ModelerViewModel;
            }
            return projectInfo;
        }

        /// <summary>
        /// loginSever
        /// </summary>
        public static Result loginSever()
        {
            Autodesk.Revit.AdWebServicesBase awsBase = Autodesk.Revit.AdWebServicesBase.GetInstance();
            Autodesk.Revit.AdWebServicesBaseUI awsUIBase = Autodesk.Revit.AdWebServicesBaseUI.GetInstance();
            if (!awsBase.IsLoggedIn() || awsBase.IsLoginExpired())
            {
                if (!awsUIBase.Login())
                {
                    return Result.Cancelled;
                }
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Offers the settings entry in Transfer Project Standards only when the target is a
        /// project document and the source has a settings DataStorage. At least one of its system,
        /// pipe, pipe accessory, mechanical or property mappings must also be non-empty.
        /// </summary>
        public static void application_TransferringSettings(object sender, TransferringProjectStandardsEventArgs e)
        {
            Document targetDoc = e.TargetDocument;
            if (targetDoc == null)
                return;

            if (targetDoc.IsFamilyDocument)
                return;

            Document doc = e.SourceDocument;
            if (doc == null)
                return;

            Schema schema = PnIDDataStorageUtils.GetPnIdSettingsSchema();
            if (schema == null)
                return;

            DataStorage dataStorage = PnIDDataStorageUtils.LookupDataStorage(doc, schema);
            if (dataStorage == null)
                return;

            // Any single non-empty mapping collection is enough to set hasSettings.
            bool hasSettings = false;
            if (SettingsDialogViewModel.getSystemMappingData(doc).Count > 0)
            {
                hasSettings = true;
            }
            if (SettingsDialogViewModel.getObjectMappingData(doc, TabbedObjectMappingViewModel.MappingType.ePipe).Count > 0)
            {
                hasSettings = true;
            }
            if (SettingsDialogViewModel.getObjectMappingData(doc, TabbedObjectMappingViewModel.MappingType.ePipeAccessory).Count > 0)
            {
                hasSettings = true;
            }
            if (SettingsDialogViewModel.getObjectMappingData(doc, TabbedObjectMappingViewModel.MappingType.eMechanical).Count > 0)
            {
                hasSettings = true;
            }
            if (SettingsDialogViewModel.getPropertyMappingData(doc).Count > 0)
            {
                hasSettings = true;
            }

            if (!hasSettings)
                return;

            // The dictionary is built once and then reused, so its label is read from resources
            // only the first time.
            if (s_transferItems == null)
            {
                s_transferItems = new Dictionary<Guid, string>();
                s_transferItems.Add(new Guid("{08259E9F-24E2-4F18-842D-394408E7D8A7}"), Resources.ResourceMain.PnIdSettings);
            }

            e.SetExternalItems(s_transferItems);
        }

        /// <summary>
        /// Runs after the user has chosen items. It acts only when a chosen item matches the
        /// settings entry offered earlier, and then hands the actual copy to an external event.
        /// </summary>
        public static void application_TransferSettings(object sender, TransferredProjectStandardsEventArgs e)
        {
            Document targetDoc = e.TargetDocument;
            if (targetDoc == null)
                return;

            if (targetDoc.IsFamilyDocument)
                return;

            IDictionary<Guid, string> pnidItems = e.GetSelectedExternalItems();
            // A null or empty selection means the settings entry was not chosen.
            if(pnidItems == null || pnidItems.Count < 1)
                return;

            bool found = false;
            foreach (KeyValuePair<Guid, string> pnidItem in pnidItems)
            {
                // Contains on a dictionary of key/value pairs matches both the Guid and the
                // display string, so an item only counts when its label equals the one offered in
                // TransferringSettings. If TransferringSettings never ran, s_transferItems is
                // still null here and no item counts.
                if (s_transferItems != null && s_transferItems.Contains(pnidItem))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
                return;

            Autodesk.Revit.ApplicationServices.Application app = targetDoc.Application;
            Document doc = e.SourceDocument;
            if (doc == null)
                return;

            ObservableCollection<ObjectMapping> objSettingsCollection = SettingsDialogViewModel.getObjectMappingData(doc, TabbedObjectMappingViewModel.MappingType.ePipeAccessory);

            // Both documents are stored on the handler before Raise, because the external event
            // runs later, when Revit calls the handler outside this event.
            TransferPnIDSettingsEventHandler.Instance.setDocuments(doc, targetDoc);
            TransferPnIDSettingsEventHandler.s_transferEvent.Raise();
        }

        /// <summary>
        /// Takes the UIApplication from the sender when none is stored yet. On each idle tick it
        /// clears the instance mapping cache of the active project document, but only when that
        /// document has a modeler context.
        /// </summary>
        public static void application_OnIdling(object sender, IdlingEventArgs e) 
        {
            if (s_UIApplication == null)
                s_UIApplication = sender as UIApplication;

            if (s_UIApplication == null || s_UIApplication.ActiveUIDocument == null || s_UIApplication.ActiveUIDocument.Document == null)
            {
                return;
            }

            if (s_UIApplication.ActiveUIDocument.Document.IsFamilyDocument)
            {
                return;
            }

            PnIdModelerContext context =  PnIdModelerContext.getPnIDModelerContext(s_UIApplication.ActiveUIDocument.Document.GetHashCode());
            if (context == null)
                return;
            DocumentInstancemappingData.inValidateCache(s_UIApplication.ActiveUIDocument.Document);
        }

        /// <summary>
        /// Undoes the registration made on open: the document is removed from the map, its syncer
        /// and fetcher are stopped and its context is dropped.
        /// </summary>
        public static void application_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            Document doc = e.Document;
            if (doc == null)
                return;

            if (doc.IsFamilyDocument)
                return;

            s_allDocuments.Remove(doc.GetHashCode());
            PnIdProjectSyncer.stopSync(doc);
            PnIdProjectFetcher.stopFetch(doc);
            RemovePnIDModelerContext(doc);

            // Revit would callback to BrowserPopulateContextMenu event handler after closing active document, 
            // and we need to clear the static variables there to avoid crash
            if (DockableWindowUtils.IsDockableWindowVisible(s_UIApplication) && s_UIApplication != null)
            {
                // Refreshes the visible window when no document will be active or the active one
                // differs from the document of the last activated view.
                if (s_UIApplication.ActiveUIDocument == null || s_UIApplication.ActiveUIDocument.Document != m_docOfLastView)
                {
                    PnIDModeler.ClientApp.InvalidateView();
                }
            }
        }

        /// <summary>
        /// Clears the current-document tracking only when no active UI document is left; otherwise
        /// the next view activation sets CurrentDoc.
        /// </summary>
        public static void application_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            if(s_UIApplication == null || s_UIApplication.ActiveUIDocument == null)
            {
                m_docOfLastView = null;
                CurrentDoc = null;
            }
        }

        /// <summary>
        /// Holds each document's associated project id, keyed by hash code, from the syncing event
        /// until the synced event reads and removes it.
        /// </summary>
        static Dictionary<int, string> s_accociatedPnIdProject = new Dictionary<int, string>();
        public static void application_DocumentSyncingWithCenter(object sender, DocumentSynchronizingWithCentralEventArgs e)
        {
             Document doc = e.Document;
            if (doc == null)
                return;

            // Sync with central is cancelled while the syncer for this document runs. No id is
            // recorded, so the synced handler returns early.
            if (PnIdProjectSyncer.isSyncing(doc))
            {
                TaskDialog mainDialog = new TaskDialog(Resources.ResourceMain.PnIDModeler);
                mainDialog.MainInstruction = "Revit is loading P&ID project, please try syncing with center after loading finished";
                mainDialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                mainDialog.TitleAutoPrefix = false;
                mainDialog.Show();
                e.Cancel();
                return;
            }

            string strAssociatedPnIDProject = PnIDDataStorageUtils.GetAssociatedProjectIdData(doc);

            // Stores the id as read, null included, to compare with the value read after the sync.
            s_accociatedPnIdProject[doc.GetHashCode()] = strAssociatedPnIDProject;
        }

        public static void application_DocumentSyncedWithCenter(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            Document doc = e.Document;
            // TryGetValue fails when the syncing handler recorded nothing, for example after it
            // cancelled the sync.
            if (doc == null || !s_accociatedPnIdProject.TryGetValue(doc.GetHashCode(), out string strAssociatedPnIDProject))
                return;

            // The sync may have brought another project link from central: that project is opened again.
            if (strAssociatedPnIDProject != PnIDDataStorageUtils.GetAssociatedProjectIdData(doc))
                openAssociatedPnIdProject(doc, false);
            // The entry is removed whether or not the project was reopened.
            s_accociatedPnIdProject.Remove(doc.GetHashCode());
        }

        /// <summary>
        /// Documents without a modeler context are ignored. For family documents only the browser
        /// state is updated. For project documents, changes to the settings storage, the instance
        /// mapping storages and the changed elements each clear cached part mapping status before
        /// the view is refreshed.
        /// </summary>
        public static void application_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            Document doc = e.GetDocument();
            if (doc == null)
                return;
            PnIdModelerContext context = PnIdModelerContext.getPnIDModelerContext(doc.GetHashCode());
            if (context == null)
                return;

            if (doc.IsFamilyDocument)
            {
                DockableWindowUtils.EnableOrDisableBrowser(doc);      
                return;
            }
            
            DocumentInstancemappingData mapInstanceData = new DocumentInstancemappingData(doc);
            PnIdMappingHelper pnIdHelper = new PnIdMappingHelper(doc, mapInstanceData); 

            // Despite its name, alreadyModifiedElemIds holds the ids of added elements.
            ICollection<ElementId> alreadyModifiedElemIds = e.GetAddedElementIds(); 
            ICollection<ElementId> modifiedElemIds = e.GetModifiedElementIds(); 
            ICollection<ElementId> deletedElemIds = e.GetDeletedElementIds();
            UndoOperation undoOperation = e.Operation;

            string docPnIDProject = PnIDDataStorageUtils.GetAssociatedProjectIdData(doc);
            // A null id becomes "", so it matches the "" used when no project is selected. With
            // neither set, both sides are "" and nothing is reset.
            docPnIDProject = docPnIDProject == null ? "" : docPnIDProject;
            string currentPnIDProject = (context != null && context.SelectedProject != null ? context.SelectedProject.Id : "") ;
            // When the stored association differs from the context's project, for example after an
            // undo of a project change, the context is rebuilt and the project is reopened
            // automatically, and the rest is skipped.
            if (docPnIDProject != currentPnIDProject)
            {
                PnIdModelerContext.removePnIDModelerContext(doc.GetHashCode()); //clear cache
                PnIdModelerContext ctx = PnIdModelerContext.createPnIDModelerContext(doc.GetHashCode());
                openAssociatedPnIdProject(doc, false);
                PnIDModeler.ClientApp.InvalidateView();
                return;
            }
            DockableWindowUtils.EnableOrDisableBrowser(doc);
            Schema schema = PnIDDataStorageUtils.GetPnIdSettingsSchema();
            if (schema == null)
                return;

            Autodesk.Revit.DB.ExtensibleStorage.DataStorage dataStorage = PnIDDataStorageUtils.LookupDataStorage(doc, schema);
            if(dataStorage != null)
            {
                // A change to the settings DataStorage itself clears the mapping status of every
                // part in the selected project, not only the parts that changed.
                if (alreadyModifiedElemIds.Contains(dataStorage.Id) || modifiedElemIds.Contains(dataStorage.Id) || deletedElemIds.Contains(dataStorage.Id))
                {
                    ObservableCollection<PartInfoViewModel> pnidParts = context.SelectedProject == null ? null : context.getAllPartsByProject(PnIDKey.NewProjectIdKey(context.SelectedProject.Id));
                    if (pnidParts != null)
                    {
                        foreach (PartInfoViewModel pnidPart in pnidParts)
                        {
                            pnidPart.clearMappingStatus();
                        }
                    }
                    PnIDModeler.ClientApp.InvalidateView();
                    return;
                }
            }

            bool isWorkshared = doc.IsWorkshared;

            // The values of the instance mapping storage dictionary are element ids of those
            // storages.
            IList<ElementId> newAddedElemIds = new List<ElementId>(RevitHelpers.PnIDDataStorageUtils.getAllIntanceMappingDataStorages(doc).Values); 
            ICollection<ElementId> modifiedInstemapsChildrenElemIds = new List<ElementId>();
            foreach (ElementId addedElement in newAddedElemIds)
            {
                if (alreadyModifiedElemIds.Contains(addedElement) || modifiedElemIds.Contains(addedElement) || deletedElemIds.Contains(addedElement))
                {
                    modifiedInstemapsChildrenElemIds.Add(addedElement);
                    // Touching any mapping storage sets isWorkshared to true, so the deletion
                    // branches below also run for documents that are not workshared.
                    isWorkshared = true;
                }
            }

            // Handles every operation other than commit and undo. Undone operations reach neither
            // this branch nor the commit branch, so they get no status clear and no refresh.
            if (undoOperation != UndoOperation.TransactionCommitted && undoOperation != UndoOperation.TransactionUndone)
            {
                // True only when nothing was deleted or added but at least one mapping storage
                // changed. Example: 0 deleted, 0 added and 1 storage modified means only the
                // storage-based clear runs.
                bool isPartDeleted = deletedElemIds.Count == 0 && alreadyModifiedElemIds.Count == 0 && modifiedInstemapsChildrenElemIds.Count>0;
                if (isPartDeleted)
                {
                    pnIdHelper.clearPartsStatusByDataStorage(doc, modifiedInstemapsChildrenElemIds);
                }
                else
                {
                    if (deletedElemIds.Count > 0 && isWorkshared)
                    {
                        // Remove deleted parts from cache map and proceed other modified elems
                        mapInstanceData.updateMappingDataFromDeletedIds(deletedElemIds);
                        pnIdHelper.clearPartsStatusByDataStorage(doc, modifiedInstemapsChildrenElemIds);
                    }

                    if (alreadyModifiedElemIds.Count > 0)
                    {
                        // Added ids go into the mapping data before their parts' status is
                        // cleared.
                        mapInstanceData.updateMappingDataFromAddIds(alreadyModifiedElemIds);
                        pnIdHelper.clearPartsStatus(doc, alreadyModifiedElemIds);
                    }

                    if (modifiedElemIds.Count > 0)
                    {
                        pnIdHelper.clearPartsStatus(doc, modifiedElemIds);
                    }
                }

                PnIDModeler.ClientApp.InvalidateView();
                return;
            }

            if (undoOperation == UndoOperation.TransactionCommitted)
            {
                if (alreadyModifiedElemIds.Count > 0)
                {
                    pnIdHelper.clearPartsStatus(doc, alreadyModifiedElemIds);
                }
                // Reached only when something was deleted and either the document is workshared or
                // a mapping storage was touched.
                if (deletedElemIds.Count > 0 && isWorkshared)
                {
                    pnIdHelper.clearPartsStatusByDataStorage(doc, modifiedInstemapsChildrenElemIds);
                }
                if (modifiedElemIds.Count > 0)
                {
                    // Collects the modified ids without duplicates and adds every element of a
                    // modified piping system's network. Example: a modified system S with pipes P1
                    // and P2 gives {S, P1, P2}, so a system change clears its pipes' status too.
                    ICollection<ElementId> new_modifiedElemIds = new List<ElementId>();
                    foreach (ElementId id in modifiedElemIds)
                    {
                        if (!new_modifiedElemIds.Contains(id))
                        {
                            new_modifiedElemIds.Add(id);
                        }

                        Element ele = doc.GetElement(id);
                        if (null != ele && null!= ele.Category && ele.Category.BuiltInCategory == BuiltInCategory.OST_PipingSystem)
                        {
                            PipingSystem plumbSystem = ele as PipingSystem;
                            if (null != plumbSystem)
                            {
                                foreach (Element pipe in plumbSystem.PipingNetwork)
                                {
                                    if (!new_modifiedElemIds.Contains(pipe.Id))
                                    {
                                        new_modifiedElemIds.Add(pipe.Id);
                                    }
                                }
                            }
                        }
                    }
                    pnIdHelper.clearPartsStatus(doc, new_modifiedElemIds);
                }
                PnIDModeler.ClientApp.InvalidateView();
            }
        }

        /// <summary>
        /// Returns the tracked current document, but only after the UIApplication has been set;
        /// before that it returns null.
        /// </summary>
        public static Document getActiveDocument()
        {
            if (s_UIApplication != null)
            {
                return s_CurrentDoc;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the modeler view model for doc and picks its page: 2 when there is no context
        /// or no selected project, 3 while the syncer runs, otherwise 1 or 0 depending on whether a
        /// drawing is selected. Inside the viewer it picks panel 1 or 0 depending on whether a line
        /// is selected. Example: a drawing is selected but no line, so page 1 and panel 0. Being
        /// async void, it gives callers no result or error, and any exception is caught here.
        /// </summary>
        private static async void ReloadViewer(Document doc)
        {
            try
            {
                PnIDModeler.ClientApp.ModelerViewModel = new ESWViewModel();
                PnIDModeler.Models.PnIdModelerContext ctx = GetPnIDModelerContext(doc);
                if (ctx == null || ctx.SelectedProject == null)
                {
                    // Awaiting returns control to the caller; the page is set after the check
                    // finishes on a worker thread.
                    var result = await Task.Run(() =>
                    {
                        return ClientApp.HostApp.HasEntitlement();
                    });
                    PnIDModeler.ClientApp.ModelerViewModel.SetCurrentPageByIndex(2);
                    PnIDInterop.DockableMainWindow.DockableMainPage.DataContext = PnIDModeler.ClientApp.ModelerViewModel;
                }
                else
                {
                    if (PnIdProjectSyncer.isSyncing(doc))
                    {
                        PnIDModeler.ClientApp.ModelerViewModel.SetCurrentPageByIndex(3);
                        PnIDInterop.DockableMainWindow.DockableMainPage.DataContext = PnIDModeler.ClientApp.ModelerViewModel;
                    }
                    else
                    {
                        int drawingPageIndex = ctx.SelectedDrawing != null ? 1 : 0;
                        int linePanelIndex = (ctx.SelectedLineInfo != null) ? 1 : 0;
                        PnIDModeler.ClientApp.ModelerViewModel.SetCurrentPageByIndex(drawingPageIndex);
                        ViewerPanelViewModel viewerPanelView = PnIDModeler.ClientApp.ModelerViewModel.CurrentPage as ViewerPanelViewModel;
                        if (viewerPanelView != null)
                        {
                            viewerPanelView.SetCurrentPanelByIndex(linePanelIndex);
                        }
                        PnIDInterop.DockableMainWindow.DockableMainPage.DataContext = PnIDModeler.ClientApp.ModelerViewModel;
                    }
                }
               // The view is refreshed only when the dockable window is visible.
               if ( DockableWindowUtils.IsDockableWindowVisible(s_UIApplication) )
                {
                    PnIDModeler.ClientApp.InvalidateView();
                }
            }

            catch
            {

            }
        }

        /// <summary>
        /// Linked documents count as no document, and family documents also hide the window. When
        /// the document behind the active view changes, it stores the new one and clears the
        /// previous document's selections for the page being shown. If the window is visible, it
        /// then reloads the viewer for the new document.
        /// </summary>
        public static void Application_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            if (s_UIApplication == null)
                s_UIApplication = sender as UIApplication;
            Document docOfLastView = CurrentDoc;

            Document docOfCurrentView = e.Document;
            if(e.Document.IsLinked)
            {
                docOfCurrentView = null;
            }

           if(e.Document.IsFamilyDocument)
            {
                DockableWindowUtils.HideDockableWindow(s_UIApplication);
                docOfCurrentView = null;
            }

            if(docOfCurrentView!=null)
                DockableWindowUtils.EnableOrDisableBrowser(docOfCurrentView);

            // ViewActivated would be called within IdlingHandler when opening document, need to save the document of last activated View for online splash use
            if ( docOfCurrentView != null && !docOfCurrentView.Equals(docOfLastView) || docOfLastView != null && !docOfLastView.Equals(docOfCurrentView))
            {
                try
                {
                    CurrentDoc = docOfCurrentView;                    
                    m_docOfLastView = docOfCurrentView;

                    // The context belongs to the document that was current before the switch.
                    PnIdModelerContext ctx = GetPnIDModelerContext(docOfLastView);
                    if (ctx != null && ClientApp.ModelerViewModel != null)
                    {
                        //Null the previous user's selection 
                        if (ClientApp.ModelerViewModel.CurrentPage is DrawingSelectionViewModel)
                        {
                            //if the page ins't viewer page, then all of the selection item will be null

                            if (ctx.SelectedDrawing != null)
                            {
                                ctx.SelectedDrawing = null;
                            }
                            if (ctx.SelectedLineInfo != null)
                            {
                                ctx.SelectedLineInfo = null;
                            }
                            if (ctx.SelectedPart != null)
                            {
                                ctx.SelectedPart = null;
                            }
                        }
                        else
                        {
                            ViewerPanelViewModel viewPanelVM = ClientApp.ModelerViewModel.CurrentPage as ViewerPanelViewModel;
                            if (viewPanelVM != null)
                            {
                                if (viewPanelVM.CurrentPanel is LineSelectionViewModel)
                                {
                                    ctx.SelectedLineInfo = null;
                                    ctx.SelectedPart = null;
                                }
                                else
                                {
                                    ctx.SelectedPart = null;
                                }
                            }
                        }
                    }

                    PnIDInterop.DockableMainWindow.DockableMainPage.DataContext = null;  //ReloadViewer()method will check if Datacontext is null

                    if (docOfCurrentView != null && DockableWindowUtils.IsDockableWindowVisible(s_UIApplication))
                    {
                        // ReloadViewer returns at its first await, so the next InvalidateView can
                        // run before the page is set when ReloadViewer takes the entitlement-check
                        // path.
                        ReloadViewer(docOfCurrentView);
                        PnIDModeler.ClientApp.InvalidateView();
                    }
                }
                catch
                {
                    // When anything above throws, the visible window is still refreshed.
                    if (DockableWindowUtils.IsDockableWindowVisible(s_UIApplication))
                    {
                        PnIDModeler.ClientApp.InvalidateView();
                    }
                }
            }
        }

        /// <summary>
        /// Event Handler for DockableWindowVisibilityChanged, checked user action, refresh the then showing window.
        /// </summary>
        /// <param name="sender">Sender: shoud be UIApplication type</param>
        /// <param name="args">Detail eventargs</param>
        public static void AppDockableFrameVisibilityChanged(object sender, DockableFrameVisibilityChangedEventArgs args)
        {
            // Reacts only when this add-in's pane, identified by DockableWindowUtils._Id, becomes
            // shown; hiding it or other panes are ignored.
            if (args.DockableFrameShown)
            {
                DockablePaneId paneId = new DockablePaneId(DockableWindowUtils._Id);
                if (args.PaneId == paneId)
                {
                    UIApplication uiapp = sender as UIApplication;
                    if (uiapp == null || uiapp.ActiveUIDocument == null)
                        return;
                    Document doc = uiapp.ActiveUIDocument.Document;
                    // Linked and family documents get no reload. For project documents, the page
                    // is rebuilt from the active document without changing CurrentDoc.
                    if (doc.IsLinked || doc.IsFamilyDocument)
                        return;
                    ReloadViewer(doc);
                }

            }
        }
        /// <summary>
        /// Stays null until TransferringSettings finds settings to offer; TransferSettings treats
        /// null as no match.
        /// </summary>
        public static System.Collections.Generic.IDictionary<System.Guid, string> s_transferItems = null;
      

        #endregion
    }
}

/*
 * Revit add-in entry point. On startup it binds two built-in commands: an export view selector
 * and, when a debug flag is set, a sync queue window. It also registers extended API services,
 * collects the services it depends on once the application is initialized, and starts cloud
 * notification setup. Notification setup runs as a polled state machine on Idling: it sends one
 * async channel configuration request, then waits for the result. It then finishes setup either
 * through an external event, when a document is active, or on the next document opening or
 * creation. Saves from the export dialog run in their own transaction inside a transaction group
 * that is merged into one undo step.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Collaborate;
using Autodesk.Revit.UI.Events;
using System.Windows.Threading;
using System;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.CloudWorksharing.UI.DataOperations;
using Autodesk.Revit.CloudWorksharing.UI.Utils;
using System.Reflection;
using System.Collections.Generic;
using Autodesk.Revit.SSONET;
using Autodesk.Revit.CloudWorksharing.UI.Link;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Gateway.Client.Notification;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.CloudWorksharing.UI.Activities;
using Autodesk.Gateway.Client.Notification.Requests;
using Autodesk.Http;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudWorksharing.UI.ExportViewSelector;
using Autodesk.Revit.DocumentExtensions;
using Autodesk.Revit.DocumentExtensions.Eventing;
using Autodesk.Revit.CloudWorksharing.UI.SyncQueue;
using Autodesk.Extensions;
using Autodesk.Revit.CloudWorksharing.DocumentManagement;
using Autodesk.Revit.ApplicationExtensions;
using Autodesk.Revit.Addin.ExportViewSelector;
using Microsoft.Extensions.DependencyInjection;


namespace Autodesk.Revit.CloudWorksharing.UI
{
    /// <summary>
    /// Manual transaction mode means every document change below must be wrapped in an explicit
    /// Transaction or TransactionGroup.
    /// </summary>
    [Regeneration(RegenerationOption.Manual), Transaction(TransactionMode.Manual),Journaling(JournalingMode.UsingCommandData)]
    class CloudWorksharingUiApplication : IExternalApplication
    {
        /// <summary>
        /// Acts as the state flag for BeginInitNotification: null means the request has not been
        /// sent yet, and non-null means it is in flight or finished, so the request is sent only
        /// once.
        /// </summary>
        private Task<GetChannelConfigurationResponse> mNotificationConfigTask = null;
        /// <summary>
        /// Set only when the configuration response succeeds; SetupNotification returns early while
        /// it is null.
        /// </summary>
        private GetChannelConfigurationResponse mNotificationClientConfig = null;

        /// <summary>
        /// This field and the next two are created by IntializedSyncQueueUI only when
        /// _syncQueueEnabled is true; otherwise they stay null.
        /// </summary>
        private ISyncQueueUpdatedHandler _syncQueueUpdatedMainThreadHandler = null;
        private ISyncQueueUpdatedEventObserver _syncQueueUpdatedEventObserver = null;
        private SyncQueueWindowWrapper _syncQueueWindow = null;
        /// <summary>
        /// Set by RegisterSyncQueueCommand during OnStartup and read later in
        /// IntializedSyncQueueUI, so command registration must come first.
        /// </summary>
        private bool _syncQueueEnabled = false;

        /// <summary>
        /// Stored in OnStartup and used by the event handlers that run later.
        /// </summary>
        private UIControlledApplication mRevitApp;
        /// <summary>
        /// Raised when a document is already active, so that SetupNotification runs through an
        /// external event handler instead of directly from Idling.
        /// </summary>
        private ExternalEvent mFinishInitEvent;
        /// <summary>
        /// Added to the web services observers in OnStartup; removed once the configuration task
        /// completes or at shutdown.
        /// </summary>
        private CollaborateLoginObserver mLoginObserver;

        /// <summary>
        /// These service fields stay null until HandleApplicationInitialized fills them.
        /// </summary>
        private ICloudConfigurationProvider _cloudConfigurationProvider;
        private ICloudWorksharingClientProvider<INotificationClient> _notificationClientProvider;
        private ICloudWorksharingDocumentManagementService _cloudDocumentManagementService;
        private ICloudWorksharingJournalLogger _logger;
        private IUserInfoProvider _userInfoProvider;
        private IInternalMessageCenter _internalMessageCenter;

        private IServiceDictionary<ModelType, IDocumentEventingProvidersFactory> _documentEventingProvidersFactories;
        /// <summary>
        /// Taken lazily from the factory dictionary under ModelType.Cloud on the first
        /// SetupNotification call; OnShutdown checks it for null because setup may never have run.
        /// </summary>
        private IDocumentEventingProvidersFactory _cloudDocumentEventingProvidersFactory;

        /// <summary>
        /// Called on every Idling until the configuration task completes. Early returns keep the
        /// handler subscribed, so a missing login or configuration is retried on the next Idling.
        /// An exception thrown before the unsubscribe also leads to a retry; one thrown after it
        /// ends the attempt.
        /// </summary>
        private void BeginInitNotification(object sender, IdlingEventArgs args)
        {
            try
            {
                if (null == mNotificationConfigTask)
                {
                    // No request is sent until the login observer reports a valid login.
                    if (!mLoginObserver.GetIsLoginValid())
                        return;

                    if (!_cloudConfigurationProvider.HasRevitConfiguration())
                        return;

                    var client = _notificationClientProvider.GetClient(_cloudConfigurationProvider.DefaultRegion);
                    var getChannelReq = new GetChannelConfigurationRequest();
                    // The task is only stored here and checked on later Idling calls, so the UI
                    // thread never waits on the network request.
                    mNotificationConfigTask = client.GetChannelConfigurationAsync(getChannelReq);
                }
                else if (mNotificationConfigTask.IsCompleted)
                {
                    // The handler unsubscribes before the result is read, so completion is handled
                    // once even if reading the result throws.
                    mRevitApp.Idling -= BeginInitNotification;
                    AdWebServicesBase.GetInstance().RemoveObserver(mLoginObserver.GetId());
                    // The task is already complete, so this does not block; a faulted task
                    // rethrows its exception here, and the catch below logs it.
                    GetChannelConfigurationResponse notificationClientConfig = mNotificationConfigTask.GetAwaiter().GetResult();
                    if (null != notificationClientConfig && notificationClientConfig.IsSuccessStatusCode)
                    {
                        mNotificationClientConfig = notificationClientConfig;
                        // With an active document the external event can finish setup right away;
                        // otherwise setup waits for the next document to open or be created.
                        if (null != mRevitApp.getUIApplication().ActiveUIDocument && null != mRevitApp.getUIApplication().ActiveUIDocument.Document)
                        {
                            mFinishInitEvent.Raise();
                        }
                        else
                        {
                            // Both events are subscribed; FinishInitNotification removes both, so
                            // whichever fires first finishes setup once.
                            mRevitApp.ControlledApplication.DocumentOpening += FinishInitNotification;
                            mRevitApp.ControlledApplication.DocumentCreating += FinishInitNotification;
                        }
                    }
                    else
                    {
                        // A null or failed response is only logged; Idling is already
                        // unsubscribed, so there is no retry.
                        _logger.JournalCollaborationStatus("BeginInitNotification", "Fail to initialize notification. Status: " + (null != notificationClientConfig ? $"{notificationClientConfig.StatusCode}" : "Unknown"));
                    }
                }
            }                   
            catch(Exception e)
            {
                _logger.JournalCollaborationException("BeginInitNotification", "Fail to initialize notification.", e);
            }          
        }

        /// <summary>
        /// External event handler; collabApp must be assigned before the event is raised, which
        /// OnStartup does right after creating the handler.
        /// </summary>
        class ExternalEventFinishInitNotificationHandler : IExternalEventHandler
        {
            public CloudWorksharingUiApplication collabApp = null;
            public string GetName()
            {
                return "ExternalEventFinishInitNotification";
            }
            public void Execute(UIApplication app)
            {
                collabApp.SetupNotification(app);
                // Monitoring starts only after SetupNotification has initialized the indicator
                // with the configuration.
                WorksharingActivityIndicator.GetInstance().StartMonitoringActiveModel();
            }
        };
        
        /// <summary>
        /// Separate overloads match each event's delegate type, so the same method group can be
        /// added to and removed from both events.
        /// </summary>
        private void FinishInitNotification(object sender, DocumentOpeningEventArgs args)
        {
            FinishInitNotification();
        }

        private void FinishInitNotification(object sender, DocumentCreatingEventArgs args)
        {
            FinishInitNotification();
        }

        /// <summary>
        /// Both events are unsubscribed before setup, so a later document open does not run setup
        /// again.
        /// </summary>
        private void FinishInitNotification()
        {
            mRevitApp.ControlledApplication.DocumentOpening -= FinishInitNotification;
            mRevitApp.ControlledApplication.DocumentCreating -= FinishInitNotification;
            SetupNotification(mRevitApp.getUIApplication());
        }

        /// <summary>
        /// Can be reached from the external event or from a document event; it does nothing until a
        /// successful configuration is stored.
        /// </summary>
        private void SetupNotification(UIApplication app)
        {
            if (null == mNotificationClientConfig)
                return;

            if (_cloudDocumentEventingProvidersFactory is null)
                _cloudDocumentEventingProvidersFactory = _documentEventingProvidersFactories[ModelType.Cloud];

            // Starts sync-with-central eventing with the stored channel configuration and the
            // signed-in user's id and name.
            _cloudDocumentEventingProvidersFactory.InitializeSyncWithCentralEventing_Temp(mNotificationClientConfig, ManageSSO.getLoginUserId(), ManageSSO.getLoginUserName());
            WorksharingActivityIndicator.Init(app, _logger, _cloudDocumentEventingProvidersFactory, mNotificationClientConfig);
        }

        #region InApp Export Template commands

        /// <summary>
        /// The command reads the stored export view options and initializes the sheet set manager
        /// cache. It then builds the dialog's starting data according to the stored major version
        /// and shows the dialog modally. All document writes happen in the dialog's Save handler,
        /// and the surrounding transaction group merges them into one undo step.
        /// </summary>
        public void BindingExportViewSelectorCmd_Executed(object sender, ExecutedEventArgs e)
        {
            Document doc = e.ActiveDocument;
            UIApplication application = new UIApplication(doc.Application);

            if (doc == null)
                return;

            ExportViewOptionData exportViewOptionData = null;
            try
            {
                // suppress the Assigning View To Set Warning dialog when Export View Options are initially read.
                application.DialogBoxShowing += _uiapplication_DialogBoxShowing;

                // Get View options.
                exportViewOptionData = Addin.ExportViewSelector.ExportViewOptionHelper.GetExportViewData(doc);
            }
            finally
            {
                // The handler is removed in finally so that it covers only the options read, even
                // when that read throws.
                application.DialogBoxShowing -= _uiapplication_DialogBoxShowing;
            }

            if (exportViewOptionData == null)
                return;
            
            // Groups the Save transactions started while the dialog is open, so Assimilate below
            // turns them into a single undo entry.
            using (TransactionGroup xg = new TransactionGroup(doc, Properties.Resources.STR_ModifyViewSet))
            {
                xg.Start();

                try
                {
                    // suppress the Assigning View To Set Warning dialog when Export View Options are initially read.
                    application.DialogBoxShowing += _uiapplication_DialogBoxShowing;

                    // Initialize the manager.
                    // This updates the cache in the manager to the current state in the document.
                    
                    Addin.ExportViewSelector.ExportViewSheetSetManager.Instance.Initialize(doc);
                }
                finally
                {
                    application.DialogBoxShowing -= _uiapplication_DialogBoxShowing;
                }

                // This is the default state.
                // Either create a new set for all the models under a default name ("Model Set"),
                // or if a set already exists, mark it as included in the default set.
                ExportViewSelectorDlgInitialData initialData = null;

                // Version 1 data starts a new set from the stored export views under the upgrade
                // name. Versions 2 and 3 start from the manager's existing standard sets. Any
                // other version starts empty.
                switch (exportViewOptionData.MajorVersion)
                {
                    case 1:
                        initialData = ExportViewSelectorDlgInitialData.CreateWithNewSet(null, exportViewOptionData.ExportViews, Properties.Resources.STR_UpgradeSetName);
                        break;
                    case 2:
                    case 3:
                        {
                            // These ids come from the cache that Initialize filled just above, so
                            // that call must come first.
                            ElementId[] standardSetIds = Addin.ExportViewSelector.ExportViewSheetSetManager.Instance.GetExportViewSheetSetIdArray();

                            // in case somebody deleted a standard set element, exclude it from the set of ids.
                            ElementId[] existingSetIds = standardSetIds.Where(id => (null != doc.GetElement(id))).ToArray();

                            // Example: if the manager lists three set ids and one element was
                            // deleted from the document, only the two that still resolve through
                            // GetElement are passed on.
                            initialData = ExportViewSelectorDlgInitialData.CreateWithNewSet(existingSetIds, new List<View>(), null);
                            break;
                        }
                    default:
                        initialData = ExportViewSelectorDlgInitialData.CreateWithNewSet(null, new List<View>(), null);
                        break;
                }

                // need to show a dialog, make sure it is suppressed.
                application.DialogBoxShowing += _uiapplication_DialogBoxShowing;
                // Dialog suppression covers only building the dialog; it is removed in finally
                // before ShowDialog, so the user does see the selector itself.
                ExportViewSelectorDlg publishDialog = null;

                try
                {
                    // if the major version is below the compiled version, ask the dialog to show a suggestion to upgrade.
                    if (exportViewOptionData.MajorVersion < ExportViewSheetSetManager.majorVersion || (exportViewOptionData.MajorVersion == ExportViewSheetSetManager.majorVersion && exportViewOptionData.MinorVersion < ExportViewSheetSetManager.minorVersion))
                    {
                        initialData.NeedUpgrade = true;
                    }
                    publishDialog = new ExportViewSelectorDlg(doc, initialData);
                    // Saves happen through this event while the modal dialog is open, inside the
                    // transaction group started above.
                    publishDialog.Save += ExportViewSelectorDlg_Save;
                }
                finally
                {
                    application.DialogBoxShowing -= _uiapplication_DialogBoxShowing;
                }            

                publishDialog.ShowDialog();

                // Merges the transactions committed during the dialog into the group as one undo
                // step.
                xg.Assimilate();
            }
        }

        /// <summary>
        /// Skips saving when the user cancels a warning. Handled is set only when the save
        /// transaction commits.
        /// </summary>
        private void ExportViewSelectorDlg_Save(object sender, ExportViewSelectorSaveEventArgs e)
        {
            if (null == e) return;
            
            if (!ValidateSelection(e.Document, e.Data)) return;

            TransactionStatus status = SaveViewSheetSets(e);
            if (TransactionStatus.Committed == status)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns false only when a warning is shown and the user picks anything but OK; Cancel is
        /// the default button. The first warning covers "nothing included" or "every set empty",
        /// and an empty data list also triggers it, because All is true on no items. Otherwise the
        /// second warning covers any included set with no views. Example: rows (Included true,
        /// Count 0) and (false, 3) fail both All checks but match the second check.
        /// </summary>
        private bool ValidateSelection(Document document, IList<ExportViewSetData> data)
        {
            if (data.All(d => !d.Included) || data.All(d => d.Count == 0))
            {
                // Only the first warning's wording depends on whether the model is in the cloud.
                bool is_cloud_model = GetIsCloudModel(document);
                TaskDialogResult result = new TaskDialog(Properties.Resources.STR_Warning_NoSetSelected)
                {
                    MainInstruction = is_cloud_model ? Properties.Resources.STR_ConfirmPublishDefaultViewsMessage_C4R  : Properties.Resources.STR_ConfirmPublishDefaultViewsMessage,
                    TitleAutoPrefix = false,
                    CommonButtons = TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel,
                    DefaultButton = TaskDialogResult.Cancel
                }.Show();
                if (result != TaskDialogResult.Ok)
                {
                    return false;
                }
            }
            else if (data.Where(d => d.Included).Any(d => d.Count == 0))
            {
                TaskDialogResult result = new TaskDialog(Properties.Resources.STR_Warning_IncompleteSets)
                {
                    MainInstruction = Properties.Resources.STR_ConfirmSelectedSetsWithNoIncludedView,
                    TitleAutoPrefix = false,
                    CommonButtons = TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel,
                    DefaultButton = TaskDialogResult.Cancel
                }.Show();
                if (result != TaskDialogResult.Ok)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A null document counts as not in the cloud.
        /// </summary>
        private static bool GetIsCloudModel(Document document)
        {
            return null != document  && document.IsModelInCloud;
        }

        /// <summary>
        /// While subscribed, answers every dialog that would show with the Close result. It is
        /// static, so the same delegate can be added and removed around each guarded step.
        /// </summary>
        private static void _uiapplication_DialogBoxShowing(object sender, DialogBoxShowingEventArgs e)
        {
            e.OverrideResult((int)TaskDialogResult.Close);
        }

        /// <summary>
        /// Linear search by id. It removes and returns the first matching set, or returns null and
        /// leaves the list unchanged. A second row with the same id therefore gets null.
        /// </summary>
        private ViewSheetSet PopViewSheetSet(ElementId id, List<ViewSheetSet> viewSheetSets)
        {
            int sets_count = viewSheetSets.Count;
            ViewSheetSet viewSheetSet = null;
            int set_to_remove = (-1);
            for (int i = 0; i < sets_count; ++i)
            {
                if (viewSheetSets[i].Id == id)
                {
                    viewSheetSet = viewSheetSets[i];
                    set_to_remove = i;
                    break;
                }
            }

            if (set_to_remove >= 0)
            {
                viewSheetSets.RemoveAt(set_to_remove);
            }
            
            return viewSheetSet;
        }

        /// <summary>
        /// Applies the dialog rows to the document in one transaction. It first deletes standard
        /// sets that no existing row refers to. It then creates sets for new rows, renames or
        /// refills modified rows, and records which sets are included. If the included list
        /// changed, or an upgrade was requested, the list is written to the manager. The print
        /// range is switched to Select for the edits and restored before commit.
        /// </summary>
        private TransactionStatus SaveViewSheetSets(ExportViewSelectorSaveEventArgs e)
        {
            Document document = e.Document;
            IList<ExportViewSetData> data = e.Data;
            bool bNeedUpgrade = e.NeedUpgrade;

            using (var transaction = new Transaction(document, @"Save Sets"))
            {
                // Start a transaction to save the sets
                TransactionStatus status = transaction.Start();

                // show an error dialog if the transaction cannot be started.
                if (TransactionStatus.Started != status)
                {
                    TaskDialog errorDlg = new TaskDialog(Properties.Resources.STR_Error);
                    errorDlg.MainInstruction = Properties.Resources.STR_SaveSetFailedMessage;
                    errorDlg.TitleAutoPrefix = false;
                    errorDlg.Show();
                    return status;
                }

                PrintManager printManager = document.PrintManager;
                PrintRange oldPrintRange = printManager.PrintRange;
                printManager.PrintRange = PrintRange.Select;

                ViewSheetSetting viewSheetSetting = printManager.ViewSheetSetting;

                //Get the ids of the existing sets that are kept
                List<ElementId> newViewSheetSetIds = data.Where(evsd => !evsd.IsNew).Select(evsd => evsd.ViewSheetSetId).Distinct().ToList();

                //get the list of all standard sets in the document
                List<ViewSheetSet> viewSheetSets = ExportViewUtility.GetViewSheetSetList(document);

                // find Sets to be removed
                List<ViewSheetSet> viewSheetSetsToBeDeleted = viewSheetSets.Where(vss => !newViewSheetSetIds.Contains(vss.Id)).ToList();

                // remove them from the document
                foreach (ViewSheetSet viewSheetSetToBeDeleted in viewSheetSetsToBeDeleted)
                {
                    // ViewSheetSetting operates on its current set, so the set must be selected
                    // before Delete.
                    viewSheetSetting.CurrentViewSheetSet = viewSheetSetToBeDeleted;
                    viewSheetSetting.Delete();
                    viewSheetSets.Remove(viewSheetSetToBeDeleted);
                }

                // Process each row of the data. Because we need to be able to insert new sets,
                // the data list actually has two purposes; preserving things like the order of sets and which rows are
                // included, but also to know which sets are new and need to be added.
                List<ElementId> includedViewSheetSets = new List<ElementId>(data.Count);
                // Each row falls into one of three cases. A new row is saved as a new set. A
                // modified existing row is renamed or refilled as needed. An unmodified row only
                // records its inclusion. Rows are processed in data order, so the included id list
                // keeps the dialog's order.
                foreach (ExportViewSetData rowdata in data)
                {
                    ViewSet modifiedViewSet1 = null; // used for new sheet sets
                    if (rowdata.IsNew)
                    {
                        // SaveAs copies the in-session set under the row's name; if it fails, the
                        // row is skipped and adds no inclusion.
                        viewSheetSetting.CurrentViewSheetSet = viewSheetSetting.InSession;
                        bool saveResult = viewSheetSetting.SaveAs(rowdata.ViewSheetSetName);
                        if (saveResult == false)
                        {
                            continue;
                        }

                        // New views are assigned later only when they differ from the in-session
                        // views that SaveAs already copied.
                        if (!AreSameViewSet(rowdata.ViewSet, viewSheetSetting.InSession.Views))
                        {
                            modifiedViewSet1 = rowdata.ViewSet;
                        }
                    }
                    else
                    {
                        if (rowdata.GetIsModified())
                        {
                            // Inclusion is recorded before the lookup, so an included row whose
                            // set can no longer be found still keeps its id in the list.
                            if (rowdata.Included)
                            {
                                includedViewSheetSets.Add(rowdata.ViewSheetSetId);
                            }
                            ViewSheetSet viewSheetSet = PopViewSheetSet(rowdata.ViewSheetSetId, viewSheetSets);
                            // A null result means the set was deleted above or already taken by an
                            // earlier row with the same id.
                            if (viewSheetSet == null)
                            {
                                continue;
                            }
                            viewSheetSetting.CurrentViewSheetSet = viewSheetSet;

                            if (viewSheetSet.Name != rowdata.ViewSheetSetName)
                            {
                                viewSheetSetting.Rename(rowdata.ViewSheetSetName);
                            }

                            // The row's views are written below only if they differ from the set's
                            // current views; otherwise this is cleared.
                            modifiedViewSet1 = rowdata.ViewSet; // used for existing sheet sets
                            if (AreSameViewSet(modifiedViewSet1, viewSheetSet.Views))
                            {
                                modifiedViewSet1 = null;
                            }
                        }
                        else
                        {
                            if (rowdata.Included)
                            {
                                includedViewSheetSets.Add(rowdata.ViewSheetSetId);
                            }
                            // Removes the set from the working list without changing the document.
                            PopViewSheetSet(rowdata.ViewSheetSetId, viewSheetSets);
                            continue;
                        }
                    }
                    // The cast gives null when the current set is not a ViewSheetSet, in which
                    // case the row adds no views and no inclusion here.
                    ViewSheetSet resultViewSheetSet = viewSheetSetting.CurrentViewSheetSet as ViewSheetSet;
                    // Now we know that we are modifying (existing) or creating (new), we can add the selected views.
                    if (resultViewSheetSet != null)
                    {
                        if (modifiedViewSet1 != null)
                        {
                            resultViewSheetSet.Views = modifiedViewSet1;
                            // Save stores the newly assigned views on the current set.
                            viewSheetSetting.Save();
                        }

                        // Make sure that this set is in the list 
                        if (rowdata.Included && !includedViewSheetSets.Contains(resultViewSheetSet.Id))
                        {
                            includedViewSheetSets.Add(resultViewSheetSet.Id);
                        }
                    }
                }

                // check if there are additional changes.
                IList<ElementId> oldIncludedIds = Addin.ExportViewSelector.ExportViewSheetSetManager.Instance.GetExportViewSheetSetIdArray();
                // Example: old [A, B] and new [A, C] have equal counts, but Except yields B, so
                // this is true. Old [A, B] and new [B, A] give false, so a change of order alone
                // is not saved.
                bool anyNew = (oldIncludedIds.Count != includedViewSheetSets.Count) || oldIncludedIds.Except(includedViewSheetSets).Any();

                // finally, update the manager cache with all of the changes.
                if (anyNew || bNeedUpgrade)
                {
                    Addin.ExportViewSelector.ExportViewSheetSetManager.Instance.SaveExportViewSheetSetIds(includedViewSheetSets);
                }

                // Restores the print range that was in place before the edits, then commits.
                printManager.PrintRange = oldPrintRange;

                return transaction.Commit();
            }
        }

        /// <summary>
        /// Treats two null sets as equal and a single null as different. It compares Size first,
        /// then the sets of View ids in each, ignoring order. Example: two sets of the same size
        /// holding the same three views in a different order are equal.
        /// </summary>
        private bool AreSameViewSet(ViewSet set1, ViewSet set2)
        {
            if (set1 == null && set2 == null)
            {
                return true;
            }

            if (set1 == null || set2 == null)
            {
                return false;
            }

            if (set1.Size != set2.Size)
            {
                return false;
            }
            
            var ids1 = new HashSet<ElementId>();
            foreach (var obj in set1)
            {
                if (obj is View)
                {
                    ids1.Add((obj as View).Id);
                }
            }
            var ids2 = new HashSet<ElementId>();
            foreach (var obj in set2)
            {
                if (obj is View)
                {
                    ids2.Add((obj as View).Id);
                }
            }

            return !ids1.Except(ids2).Any() && !ids2.Except(ids1).Any();
        }

        /// <summary>
        /// Disable export commands in family doc
        /// </summary>
        private void BindingExportViewSelectorCmd_CanExecute(object sender, CanExecuteEventArgs e)
        {
            // Allowed only for an active document that is not a family document.
            if (e.ActiveDocument != null && !e.ActiveDocument.IsFamilyDocument)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void RegisterExportViewSelectorCommand(UIControlledApplication revitApp)
        {
            // The binding is created only when the command id can be found.
            RevitCommandId exportViewSelectorCommandId = RevitCommandId.LookupCommandId("ID_VIEWS_FOR_A360");
            if (exportViewSelectorCommandId is not null)
            {
                AddInCommandBinding exportViewSelectorCommandBinding = revitApp.CreateAddInCommandBinding(exportViewSelectorCommandId);
                exportViewSelectorCommandBinding.Executed += BindingExportViewSelectorCmd_Executed;
                exportViewSelectorCommandBinding.CanExecute += BindingExportViewSelectorCmd_CanExecute;
                // Writes the loaded assembly name to the journal after the binding is set up.
                revitApp.ControlledApplication.WriteJournalComment(typeof(Addin.ExportViewSelector.ExportViewOptionHelper).Assembly.FullName + " is loaded.", false);
            }
        }

        #endregion

        #region InApp Sync Queue commands
        /// <summary>
        /// Enabled only when the sender is a UIApplication outside viewer mode and the active
        /// document is both workshared and in the cloud.
        /// </summary>
        private void BindingSyncQueueCmd_CanExecute(object sender, CanExecuteEventArgs e)
        {
            UIApplication application = (sender as UIApplication);
            Document doc = application?.ActiveUIDocument?.Document;

            e.CanExecute = application != null && !application.IsViewerModeActive && (doc != null && doc.IsWorkshared && doc.IsModelInCloud);
        }

        private void BindingSyncQueueCmd_Executed(object sender, ExecutedEventArgs e)
        {
            // The wrapper is null when the sync queue UI was never initialized.
            if (_syncQueueWindow == null)
                return;
            SyncQueueWindow window = _syncQueueWindow.GetWindow(true);
            // An already loaded window is not shown again.
            if (window.IsLoaded)
                return;
            window.ShowWindow(e.ActiveDocument);
        }

        private void RegisterSyncQueueCommand(UIControlledApplication revitApp)
        {
            RevitCommandId syncQueueCommandId = RevitCommandId.LookupCommandId("ID_CLOUD_WORKSHARING_SYNC_QUEUE");
            // The command is bound, and the document hooks added, only when the debug mode flag is
            // set.
            bool enableSyncQueue = Application.IsDebugModeSet("EnableSyncQueue");
            if (syncQueueCommandId is not null && enableSyncQueue)
            {
                AddInCommandBinding syncQueueCommandBinding = revitApp.CreateAddInCommandBinding(syncQueueCommandId);
                syncQueueCommandBinding.Executed += BindingSyncQueueCmd_Executed;
                syncQueueCommandBinding.CanExecute += BindingSyncQueueCmd_CanExecute;
                revitApp.ControlledApplication.DocumentOpened += OnDocumentOpenedForSyncQueue;
                revitApp.ControlledApplication.DocumentClosing += OnDocumentClosingForSyncQueue;
                // Read by IntializedSyncQueueUI after application initialization, which comes
                // after this OnStartup-time registration.
                _syncQueueEnabled = true;
            }
        }

        /// <summary>
        /// Builds a chain: the observer passes sync queue updates to the main-thread handler, which
        /// drives the window wrapper.
        /// </summary>
        private void IntializedSyncQueueUI(UIControlledApplication app)
        {
            if (!_syncQueueEnabled)
                return;

            _syncQueueWindow = new SyncQueueWindowWrapper(app.getUIApplication().Application);
            _syncQueueUpdatedMainThreadHandler = new SyncQueueUpdatedMainThreadHandler(_syncQueueWindow, _userInfoProvider, app.getUIApplication(), _internalMessageCenter);
            _syncQueueUpdatedEventObserver = new SyncQueueUpdatedEventObserver(_syncQueueUpdatedMainThreadHandler, _logger);
        }

        private void OnDocumentOpenedForSyncQueue(object sender, DocumentOpenedEventArgs e)
        {
            // Only cloud workshared documents get an observer.
            if (null == e.Document || !e.Document.IsWorkshared || !e.Document.IsModelInCloud)
                return;
            // Wait blocks the document-opened handler until registration finishes.
            e.Document.GetService<IDocumentEventingService>().RegisterSyncQueueUpdatedEventObserverAsync(e.Document, _syncQueueUpdatedEventObserver).Wait();
        }

        private void OnDocumentClosingForSyncQueue(object sender, DocumentClosingEventArgs e)
        {
            if (null == e.Document || !e.Document.IsWorkshared || !e.Document.IsModelInCloud)
                return;
            // The unregister task is not waited on, so document closing goes ahead without waiting
            // for it.
            e.Document.GetService<IDocumentEventingService>().UnregisterSyncQueueUpdatedEventObserverAsync(e.Document, _syncQueueUpdatedEventObserver.ObserverId);
        }
        #endregion

        /// <summary>
        /// Registers the open-model observer, view activation handling and the Idling-driven
        /// notification setup. It then creates the external event and login observer, and returns
        /// the result of command registration. mFinishInitEvent and mLoginObserver are assigned
        /// here before Idling can call BeginInitNotification.
        /// </summary>
        public Result OnStartup(UIControlledApplication revitApp)
        {
            mRevitApp = revitApp;
            Autodesk.Revit.CloudWorksharing.UI.DataOperations.OpenModelObserver.registerSingleton(revitApp.getUIApplication());

            revitApp.ViewActivated += revitApp_ViewActivated;

            revitApp.Idling += BeginInitNotification;
            ExternalEventFinishInitNotificationHandler finishNotifIdlingHandler = new ExternalEventFinishInitNotificationHandler();
            finishNotifIdlingHandler.collabApp = this;
            mFinishInitEvent = ExternalEvent.Create(finishNotifIdlingHandler);

            // The observer starts with the current login state.
            mLoginObserver = new CollaborateLoginObserver(ManageSSO.isLoginValid());

            AdWebServicesBase.GetInstance().AddObserver(mLoginObserver);

            return RegisterRevitCommandHandlers(revitApp);
        }

        /// <summary>
        /// On each view activation, the document's resource server registration is managed, and its
        /// result decides the UI server registration.
        /// </summary>
        private void revitApp_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            Document doc = e.Document;
            UIApplication sender_uiapplication = sender as UIApplication;
            // Without a UIApplication sender, the activation is logged and ignored.
            if(sender_uiapplication == null)
            {
                _logger.JournalCollaborationStatus("revitApp_ViewActivated", "no UIApplication is available");
                return;
            }
            bool sucess=_cloudDocumentManagementService.ManageA360ResourceServerRegistration(sender_uiapplication.Application, doc);
            A360ResourceUIServer.ManageRegistration(sender_uiapplication, sucess);
        }

        /// <summary>
        /// Unsubscribes every handler that may still be attached, since notification setup can stop
        /// at any stage. It then cleans up the activity indicator and, if one was created, the
        /// cloud eventing factory.
        /// </summary>
        public Result OnShutdown(UIControlledApplication revitApp)
        {
            CloudWorksharing.UI.DataOperations.OpenModelObserver.unregisterSingleton();

            revitApp.ViewActivated -= revitApp_ViewActivated;
            AdWebServicesBase.GetInstance().RemoveObserver(mLoginObserver.GetId());

            revitApp.Idling -= BeginInitNotification;
            revitApp.ControlledApplication.DocumentOpening -= FinishInitNotification;
            revitApp.ControlledApplication.DocumentCreating -= FinishInitNotification;

            WorksharingActivityIndicator.Cleanup();

            // The factory is still null when SetupNotification never ran.
            _cloudDocumentEventingProvidersFactory?.CleanupSycnWithCentralEventing_Temp();

            return Result.Succeeded;
        }

        /// <summary>
        /// Sync queue registration runs here during OnStartup, so _syncQueueEnabled is set before
        /// HandleApplicationInitialized reads it.
        /// </summary>
        private Result RegisterRevitCommandHandlers(UIControlledApplication revitApp)
        {
            // First register the panel.
            CloudWorksharing.UI.Views.CollaborationSWCDialog.register(revitApp);

            RegisterSyncQueueCommand(revitApp);

            // Then register the export Template commands
            RegisterExportViewSelectorCommand(revitApp);

            // configure extended APIs (e.g., CloudWorksharingDataOperationsUIService)
            revitApp.ControlledApplication.ExtendedApiToConfigure += ConfigureExtendedApi;

            // Services are collected only once the application is initialized.
            revitApp.ControlledApplication.ApplicationInitialized += HandleApplicationInitialized;

            return Result.Succeeded;
        }

        /// <summary>
        /// Adds the UIApplication and the data operations UI service as singletons to the extended
        /// API service collection.
        /// </summary>
        private void ConfigureExtendedApi(object sender, ExtendedApiToConfigureEventArgs args)
        {
            args.Services.AddSingleton(mRevitApp.getUIApplication());
            args.Services.AddSingleton<ICloudWorksharingDataOperationsUiService, Autodesk.Revit.CloudWorksharing.UI.DataOperations.CloudWorksharingDataOperationsUiService>();
        }

        // ApplicationInitialized fires when Revit is fully initialized.
        private void HandleApplicationInitialized(object sender, ApplicationInitializedEventArgs args)
        {
            // Each service is fetched from the extended API and checked with Check.IsNotNull.
            _cloudConfigurationProvider = (sender as Application).GetExtendedApiService<ICloudConfigurationProvider>();
            Check.IsNotNull(_cloudConfigurationProvider, nameof(_cloudConfigurationProvider));

            _notificationClientProvider = (sender as Application).GetExtendedApiService<ICloudWorksharingClientProvider<INotificationClient>>();
            Check.IsNotNull(_notificationClientProvider, nameof(_notificationClientProvider));

            _documentEventingProvidersFactories = (sender as Application).GetExtendedApiService<IServiceDictionary<ModelType, IDocumentEventingProvidersFactory>>();
            Check.IsNotNull(_documentEventingProvidersFactories, nameof(_documentEventingProvidersFactories));

            _cloudDocumentManagementService = (sender as Application).GetExtendedApiService<ICloudWorksharingDocumentManagementService>();
            Check.IsNotNull(_cloudDocumentManagementService, nameof(_cloudDocumentManagementService));

            _logger = (sender as Application).GetExtendedApiService<ICloudWorksharingJournalLogger>();
            Check.IsNotNull(_logger, nameof(_logger));

            _userInfoProvider = (sender as Application).GetExtendedApiService<IUserInfoProvider>();
            Check.IsNotNull(_userInfoProvider, nameof(_userInfoProvider));

            _internalMessageCenter = (sender as Application).GetExtendedApiService<IInternalMessageCenter>();
            Check.IsNotNull(_internalMessageCenter, nameof(_internalMessageCenter));

            // Runs last because the sync queue UI needs the logger, user info provider and message
            // center assigned above.
            IntializedSyncQueueUI(mRevitApp);
        }

    }
    
}

/*
 * Tracks sync-with-central activity for workshared cloud models opened locally, and drives Revit's
 * worksharing activity indicator from it. One static instance is built by Init and torn down by
 * Cleanup. It subscribes to Revit document, view, idling and sync events, and registers as a
 * web-services login observer. Document events add or remove per-URN entries in
 * mSubscribedModelInfo. Callbacks for sync state, channel expiry, login and logout are queued and
 * run in OnIdling, which also moves the active model's observer registration forward by one step
 * on each idle pass. The indicator is refreshed only for the URN of the active supported document.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Autodesk.C4R.Model.Client.DataContracts.SyncQueue;
using Autodesk.Gateway.Client.Notification.Requests;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Collaborate;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DocumentExtensions;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.DocumentExtensions.Eventing;
using Autodesk.Revit.DocumentExtensions.Eventing.Events;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.C4R;
using Autodesk.Revit.SSONET;

namespace Autodesk.Revit.CloudWorksharing.UI.Activities
{
    public class WorksharingActivityIndicator : IDisposable, IAdWebServicesObserver
    {
        /// <summary>
        /// Identity of this observer; GetId returns it, and Dispose passes it to RemoveObserver.
        /// </summary>
        private Guid m_guid;
        private readonly UIApplication mApp;
        private readonly ICloudWorksharingJournalLogger _logger;
        private readonly IDocumentEventingProvidersFactory _documentEventingProvidersFactory;
        /// <summary>
        /// The document the indicator currently follows. When it is null, GetActiveDocumentModelUrn
        /// returns sNonSupportedModelUrn.
        /// </summary>
        private Document _activeSupportedDocument;
        /// <summary>
        /// Work queued by callbacks and executed in OnIdling, in the order it was enqueued.
        /// </summary>
        private ConcurrentQueue<Action> _mainThreadActions;
        /// <summary>
        /// The handler created for a URN whose channel registration is still running, kept so its
        /// ObserverId can be read once the task completes.
        /// </summary>
        private readonly Dictionary<string, CloudSyncWithCentralEventObserver> _pendingObservers = new Dictionary<string, CloudSyncWithCentralEventObserver>();
        /// <summary>
        /// Tracked models keyed by cloud model URN; each entry holds central and project GUIDs,
        /// last sync state, observer id and the pending registration task.
        /// </summary>
        Dictionary<string, SubscribedModelInfo> mSubscribedModelInfo;
        /// <summary>
        /// Key returned when no supported document is active; callers compare against it to stop
        /// early.
        /// </summary>
        private const string sNonSupportedModelUrn = "urn:jalranix.wipprod:fs.file:vf.nonsupportedmodelurn";
        /// <summary>
        /// Set when a sync starts while the active model's last known state is Idle or
        /// SyncCompleted, and cleared when the sync ends; reported as analytics on progress
        /// changes.
        /// </summary>
        private bool mIsConcurrentSwc = false;

        private static WorksharingActivityIndicator sInstance;
        GetChannelConfigurationResponse mConfig;

        /// <summary>
        /// Event subscriptions begin inside the constructor, so tracking starts as soon as this
        /// returns; GetInstance returns null until then.
        /// </summary>
        public static void Init(UIApplication app, ICloudWorksharingJournalLogger logger, IDocumentEventingProvidersFactory documentEventDispatcherFactory, GetChannelConfigurationResponse config)
        {
            sInstance = new WorksharingActivityIndicator(app, logger, documentEventDispatcherFactory, config);
        }

        public static WorksharingActivityIndicator GetInstance()
        {
            return sInstance;
        }

        /// <summary>
        /// Disposes and clears the singleton; when no instance exists it does nothing.
        /// </summary>
        public static void Cleanup()
        {
            if (sInstance != null)
            {
                sInstance.Dispose();
                sInstance = null;
            }
        }

        private WorksharingActivityIndicator(UIApplication app, ICloudWorksharingJournalLogger logger, IDocumentEventingProvidersFactory documentEventDispatcherFactory, GetChannelConfigurationResponse config)
        {
            m_guid = Guid.NewGuid();

            mApp = app;
            mConfig = config;
            _logger = logger;
            _documentEventingProvidersFactory = documentEventDispatcherFactory;
            _activeSupportedDocument = null;
            _mainThreadActions = new ConcurrentQueue<Action>();

            mSubscribedModelInfo = new Dictionary<string, SubscribedModelInfo>();
            // Seeds an entry for the no-model key with empty GUIDs and Unknown state, so lookups
            // of that key find an entry instead of logging it as untracked.
            mSubscribedModelInfo[sNonSupportedModelUrn] = new SubscribedModelInfo(Guid.Empty, Guid.Empty, ModelSyncState.Unknown);

            mApp.Application.DocumentOpened += OnDocumentOpened;
            mApp.Application.DocumentSavedAs += OnDocumentSavedAs;
            mApp.Application.DocumentSavingAs += OnDocumentSavingAs;
            mApp.Application.DocumentClosing += OnDocumentClosing;
            mApp.ViewActivated += OnViewActivated;
            mApp.Idling += OnIdling;

            // listen the sync hapened concurrently.
            mApp.Application.DocumentSynchronizingWithCentral += SyncWithCentralStart;
            mApp.Application.DocumentSynchronizedWithCentral += SyncWithCentralEnd;

            mApp.Application.WorksharedOperationProgressChanged += WorksharedOpChanged;

            // Registers with the web-services singleton, which calls LoggedIn, LoggedOut and the
            // other observer methods below.
            AdWebServicesBase instance = AdWebServicesBase.GetInstance();
            instance.AddObserver(this);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only managed cleanup is done: the observer is removed by its id and every handler
        /// attached in the constructor is detached.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            AdWebServicesBase instance = AdWebServicesBase.GetInstance();
            instance.RemoveObserver(GetId());

            mApp.Application.DocumentSynchronizingWithCentral -= sInstance.SyncWithCentralStart;
            mApp.Application.DocumentSynchronizedWithCentral -= sInstance.SyncWithCentralEnd;
            mApp.Application.WorksharedOperationProgressChanged -= sInstance.WorksharedOpChanged;

            mApp.Application.DocumentOpened -= OnDocumentOpened;
            mApp.Application.DocumentSavingAs -= OnDocumentSavingAs;
            mApp.Application.DocumentSavedAs -= OnDocumentSavedAs;
            mApp.Application.DocumentClosing -= OnDocumentClosing;
            mApp.ViewActivated -= OnViewActivated;
            mApp.Idling -= OnIdling;
        }

        /// <summary>
        /// The new state and syncing user names are applied on a later idle pass; an untracked URN
        /// is logged under "UpdateModelSyncState" and ignored.
        /// </summary>
        public void UpdateModelSyncState(string modelUrn, ModelSyncState state, List<string> syncingUsernames)
        {
            _mainThreadActions.Enqueue(
                new Action(() =>
                    {
                        SubscribedModelInfo modelInfo = GetModelInfo(modelUrn, "UpdateModelSyncState");
                        if (modelInfo == null)
                            return;

                        modelInfo.UpdateSyncState(state);
                        UpdateUI(modelUrn, syncingUsernames);
                    }
                )
            );
        }

        /// <summary>
        /// On expiry, the first open document whose central GUID matches the entry ends monitoring
        /// with keepTrack true, so the entry stays with its observer id reset to Guid.Empty.
        /// </summary>
        public void ReportChannelExpired(string modelUrn)
        {
            _mainThreadActions.Enqueue(
                new Action(() =>
                    {
                        SubscribedModelInfo modelInfo = GetModelInfo(modelUrn, "ReportChannelExpired");
                        if (modelInfo == null)
                            return;

                        _logger.JournalCollaborationStatus("WAI",  string.Format("Channel for {0} becomes unavailable.", modelUrn));

                        foreach (var iter in mApp.Application.Documents)
                        {
                            var doc = iter as Document;
                            if (doc != null && doc.WorksharingCentralGUID == modelInfo.ModelGuid)
                            {
                                EndMonitoring(doc, true);
                                break;
                            }
                        }
                    }
                )
            );
        }

        private void OnDocumentOpened(object sender, DocumentOpenedEventArgs args)
        {
            ScheduleMonitoring(args.Document);
        }

        /// <summary>
        /// Monitoring ends under the URN the document has before the save, and OnDocumentSavedAs
        /// starts it again under the URN it has afterwards.
        /// </summary>
        private void OnDocumentSavingAs(object sender, DocumentSavingAsEventArgs args)
        {
            EndMonitoring(args.Document, false);
        }

        private void OnDocumentSavedAs(object sender, DocumentSavedAsEventArgs args)
        {
            ScheduleMonitoring(args.Document);
        }

        /// <summary>
        /// Switching views is how the active supported document follows the user between open
        /// documents.
        /// </summary>
        private void OnViewActivated(object sender, ViewActivatedEventArgs args)
        {
            if (args.Document == null)
                return;

            ScheduleMonitoring(args.Document);
        }

        private void OnDocumentClosing(object sender, DocumentClosingEventArgs args)
        {
            EndMonitoring(args.Document, false);
        }

        /// <summary>
        /// Returns an empty string when Revit throws RevitServerException; callers treat length
        /// zero as "skip this document". Other exception types propagate.
        /// </summary>
        private string GetCloudModelUrnWrapper(Document doc)
        {
            string modelUrn = String.Empty;
            try
            {
                modelUrn = doc.GetCloudModelUrn();
            }
            catch (RevitServerException ex)
            {
                _logger.JournalCollaborationStatus("WAI", string.Format("Cannot get model Urn due to {0}.", ex.Message));
            }

            return modelUrn;
        }


        private string GetActiveDocumentModelUrn()
        {
            if (_activeSupportedDocument != null)
                return GetCloudModelUrnWrapper(_activeSupportedDocument);

            return sNonSupportedModelUrn;
        }

        /// <summary>
        /// A URN seen for the first time gets an Unknown-state entry, while an existing entry keeps
        /// its state. The document becomes active only if the active UI document shares its central
        /// GUID, so opening a background document tracks it without touching the indicator.
        /// </summary>
        private void ScheduleMonitoring(Document doc)
        {
            if (!IsModelSupported(doc))
                return;

            var modelUrn = GetCloudModelUrnWrapper(doc);
            if (modelUrn.Length == 0)
                return;

            if (!mSubscribedModelInfo.ContainsKey(modelUrn))
                mSubscribedModelInfo[modelUrn] = new SubscribedModelInfo(doc.WorksharingCentralGUID, doc.WorksharingProjectGUID, ModelSyncState.Unknown);

            if (mApp.ActiveUIDocument != null && mApp.ActiveUIDocument.Document != null &&
                mApp.ActiveUIDocument.Document.WorksharingCentralGUID == doc.WorksharingCentralGUID)
            {
                _activeSupportedDocument = doc;
                UpdateUI(modelUrn);
            }
        }

        /// <summary>
        /// The loop keeps dequeuing until the queue is empty, so actions enqueued while it drains
        /// also run in this pass; then one registration step runs.
        /// </summary>
        private void OnIdling(object sender, IdlingEventArgs args)
        {
            Action action = null;
            while (_mainThreadActions.TryDequeue(out action))
            {
                action();
            }

            TryRegisteringSyncEventObserverOnIdling();
        }

        /// <summary>
        /// Moves registration forward one step per idle pass. The first pass creates a handler and
        /// starts the task, and later passes return while it runs. On success the observer id is
        /// stored and the pending state cleared. On failure the entry is dropped, and nothing
        /// retries until ScheduleMonitoring adds it again. After an exception the task is cleared,
        /// so the next pass starts over.
        /// </summary>
        private void TryRegisteringSyncEventObserverOnIdling()
        {
            string modelUrn = GetActiveDocumentModelUrn();
            if (modelUrn == sNonSupportedModelUrn)
                return;

            if(!mSubscribedModelInfo.ContainsKey(modelUrn))
                return;

            SubscribedModelInfo modelInfo = mSubscribedModelInfo[modelUrn];
            if (modelInfo.HasObserver)
                return;

            CloudSyncWithCentralEventObserver handler;
            // A pending handler is reused only while its task is still set; after an exception
            // cleared the task, a new handler replaces it.
            if (!_pendingObservers.TryGetValue(modelUrn, out handler) || modelInfo.GetChannelTask == null)
            {
                handler = new CloudSyncWithCentralEventObserver(_logger, this, modelUrn);
                _pendingObservers[modelUrn] = handler;
            }

            try
            {
                if (modelInfo.GetChannelTask == null)
                {
                    // Returns straight after starting the task; the handler created on this call
                    // is kept and provides the observer id that is stored once the task completes.
                    modelInfo.GetChannelTask = _activeSupportedDocument?.GetService<IDocumentEventingService>().RegisterSyncWithCentralEventObserverAsync(_activeSupportedDocument, handler);
                    return;
                }

                if (!modelInfo.GetChannelTask.IsCompleted)
                    return;

                // The task is already complete here, so this does not wait; a faulted task
                // rethrows into the catch below.
                var registered = modelInfo.GetChannelTask.GetAwaiter().GetResult();
                if (registered)
                {
                    modelInfo.UpdateObserver(handler.ObserverId);
                    modelInfo.GetChannelTask = null;
                    _pendingObservers.Remove(modelUrn);
                }
                else
                {
                    // Example: a model whose registration returns false stays untracked until a
                    // view activation, open or save-as calls ScheduleMonitoring for it again.
                    mSubscribedModelInfo.Remove(modelUrn);
                    _logger.JournalCollaborationStatus("WAI", "Fail to get channel for " + modelUrn);
                }
            }
            catch (Exception ex)
            {
                _logger.JournalCollaborationException("WAI", "Fail to get channel for " + modelUrn, ex);
                modelInfo.GetChannelTask = null;
            }
        }

        /// <summary>
        /// With keepTrack false the entry is removed entirely; with true it stays and only its
        /// observer id is cleared. The active document is cleared when it shares the central GUID.
        /// </summary>
        private void EndMonitoring(Document doc, bool keepTrack)
        {
            if (!IsModelSupported(doc))
                return;

            var modelUrn = GetCloudModelUrnWrapper(doc);
            if (modelUrn.Length == 0)
                return;

            SubscribedModelInfo modelInfo = GetModelInfo(modelUrn, "EndMonitoring");
            if (modelInfo == null)
                return;

            // The unregister task is started but not awaited.
            doc.GetService<IDocumentEventingService>().UnregisterSyncWithCentralEventObserverAsync(doc, modelInfo.ObserverId);

            if (keepTrack)
                modelInfo.UpdateObserver(Guid.Empty);
            else
                mSubscribedModelInfo.Remove(modelUrn);

            if (_activeSupportedDocument != null && _activeSupportedDocument.WorksharingCentralGUID == doc.WorksharingCentralGUID)
                _activeSupportedDocument = null;
        }

        private void UpdateUI(string modelUrn)
        {
            UpdateUI(modelUrn, new List<string>());
        }

        /// <summary>
        /// Updates for any URN other than the active one are ignored; e.g. with model A active, a
        /// state change for B leaves the indicator alone.
        /// </summary>
        private void UpdateUI(string modelUrn, List<string> syncingUsernames)
        {
            string activeModelUrn = GetActiveDocumentModelUrn();
            if (activeModelUrn != modelUrn)
                return;

            // No warningId is passed, so a missing entry returns silently.
            SubscribedModelInfo modelInfo = GetModelInfo(modelUrn);
            if (modelInfo == null)
                return;

            // A new entry is Unknown, so it yields false until an Idle or SyncCompleted state
            // arrives.
            var canSwitchModel = modelInfo.LastSyncActivityState == ModelSyncState.Idle || modelInfo.LastSyncActivityState == ModelSyncState.SyncCompleted;
            mApp.UpdateWorksharingActivityIndicator(canSwitchModel, syncingUsernames);
        }

        /// <summary>
        /// All four conditions must hold; a null document counts as unsupported.
        /// </summary>
        private bool IsModelSupported(Document doc)
        {
            return doc != null && doc.IsModelInCloud && doc.IsWorkshared && doc.IsLocalModel;
        }

        /// <summary>
        /// Returns null for an untracked URN, logging under "WAI-" plus warningId only when a
        /// warningId is given.
        /// </summary>
        private SubscribedModelInfo GetModelInfo(string modelUrn, string warningId = null)
        {
            SubscribedModelInfo modelInfo = null;
            if (mSubscribedModelInfo.ContainsKey(modelUrn))
            {
                modelInfo = mSubscribedModelInfo[modelUrn];
            }
            else if(!string.IsNullOrEmpty(warningId))
            {
                _logger.JournalCollaborationStatus("WAI-" + warningId, "Activity of "+ modelUrn + " is not tracked");
            }

            return modelInfo;
        }

        /// <summary>
        /// Called by the action LoggedIn queues, so it runs on an idle pass after any logout work
        /// queued before it.
        /// </summary>
        public void StartMonitoringActiveModel()
        {
            if (mApp.ActiveUIDocument != null && mApp.ActiveUIDocument.Document != null)
            {
                ScheduleMonitoring(mApp.ActiveUIDocument.Document);
            }
        }

        /// <summary>
        /// Blocks the caller until the report completes; does nothing without an active supported
        /// document.
        /// </summary>
        private void SendState(bool isSyncInProgress)
        {
            var doc = _activeSupportedDocument;
            if (doc == null)
                return;

            //Call sync method for event handling
            doc.GetService<IDocumentEventingService>().ReportSyncWithCentralEventAsync(_activeSupportedDocument, isSyncInProgress).Wait();
        }

        /// <summary>
        /// The concurrency flag is set only when the model is tracked, but the in-progress state is
        /// still sent for an untracked active URN.
        /// </summary>
        public void SyncWithCentralStart(object sender, DocumentSynchronizingWithCentralEventArgs e)
        {
            string modelUrn = GetActiveDocumentModelUrn();
            if (modelUrn == sNonSupportedModelUrn)
                return;

            var modelInfo = GetModelInfo(modelUrn, "SyncWithCentralStart");
            if (modelInfo != null)
            {
                if (modelInfo.LastSyncActivityState == ModelSyncState.Idle || modelInfo.LastSyncActivityState == ModelSyncState.SyncCompleted)
                {
                    mIsConcurrentSwc = true;
                }
            }

            SendState(true);
        }

        /// <summary>
        /// Clears the flag regardless of which document finished syncing.
        /// </summary>
        public void SyncWithCentralEnd(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            mIsConcurrentSwc = false;
            SendState(false);
        }

        public void WorksharedOpChanged(object sender, WorksharedOperationProgressChangedEventArgs e)
        {
            // The flag is sent as lower-case "true" or "false".
            C4R.Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.SyncWithCentralIsConcurrent, mIsConcurrentSwc.ToString().ToLower());
        }

        public Guid GetId()
        {
            return m_guid;
        }

        public void LoggedOut()
        {
            // The whole logout is queued, because it may arrive off the main thread: the indicator
            // is reset first, then every observer is unregistered, and the cleanup runs last. It
            // runs in order with what was queued before and after it, such as a new login's start.
            _mainThreadActions.Enqueue(
            new Action(() =>
            {
                mApp.UpdateWorksharingActivityIndicator(false);
                foreach (var iter in mApp.Application.Documents)
                {
                    var doc = iter as Document;
                    if (doc != null)
                        EndMonitoring(doc, false);
                }

                _documentEventingProvidersFactory.CleanupSycnWithCentralEventing_Temp();
            }));
        }

        /// <summary>
        /// Does nothing unless the login is valid. Eventing is set up right away with the channel
        /// configuration and user, while monitoring the active model waits for the next idle pass.
        /// </summary>
        public void LoggedIn()
        {
            if(ManageSSO.isLoginValid())
            {
                _documentEventingProvidersFactory.InitializeSyncWithCentralEventing_Temp(mConfig, ManageSSO.getLoginUserId(), ManageSSO.getLoginUserName());

                _mainThreadActions.Enqueue(
                new Action(() =>
                {
                    StartMonitoringActiveModel();
                }) );
            }
        }

        /// <summary>
        /// Not acted on.
        /// </summary>
        public void LoggingOut()
        {
        }

        /// <summary>
        /// Not acted on.
        /// </summary>
        public void ServerChanged()
        {
        }

        /// <summary>
        /// Not acted on.
        /// </summary>
        public void TokenRefreshed()
        {
        }

        /// <summary>
        /// Not acted on.
        /// </summary>
        public void AccountCreated()
        {
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool AboutToLogout()
        {
            return true;
        }
    }

}

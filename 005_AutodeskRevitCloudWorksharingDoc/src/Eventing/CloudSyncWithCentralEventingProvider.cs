/*
 * Connects the observers of one cloud model to a messaging channel that carries sync-with-central
 * activity, and publishes this session's own sync state on that channel. The first observer added
 * triggers a channel id lookup through the region's gateway notification client, then a presence
 * subscription whose callback routes every message. Removing the last observer unsubscribes and
 * clears the channel id. Data messages are parsed into a SyncWithCentralEvent for all observers.
 * Channel-expired and network errors become EventingError objects passed to OnErrorAsync. Emitting
 * sets presence state, and it only takes effect while a channel id is held.
 */
using Autodesk.Gateway.Client.Notification;
using Autodesk.Gateway.Client.Notification.Requests;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing;
using Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing.Message;
using Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing.PubNub;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.DocumentExtensions.Eventing;
using Autodesk.Revit.DocumentExtensions.Eventing.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing
{
    public class CloudSyncWithCentralEventingProvider : ISyncWithCentralEventDispatcher, ISyncWithCentrralEventEmitter
    {
        private readonly ControlledApplication _controlledApplication;
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;
        private readonly ICloudWorksharingClientProvider<INotificationClient> _gatewayNotificationClient;
        private readonly IPubNubProxy _pubNubProxy;
        private readonly Guid _projectGuid;
        private readonly Guid _modelGuid;
        private readonly string _region;
        /// <summary>
        /// Empty means no channel is subscribed. The first AddObserverAsync sets it, removing the
        /// last observer clears it, and EmitAsync checks it before publishing.
        /// </summary>
        private string _channelId;
        /// <summary>
        /// Keyed by ObserverId. Its count decides when a channel is looked up and subscribed and
        /// when it is unsubscribed.
        /// </summary>
        private readonly Dictionary<Guid, ISyncWithCentralEventObserver> _observers = new();

        public CloudSyncWithCentralEventingProvider(
            ControlledApplication controlledApplication,
            ICloudConfigurationProvider cloudConfigurationProvider,
            ICloudWorksharingClientProvider<INotificationClient> gatewayNotificationClient,
            IPubNubProxy pubNubProxy,
            Guid projectGuid,
            Guid modelGuid,
            string region)
        {
            _controlledApplication = controlledApplication;
            _cloudConfigurationProvider = cloudConfigurationProvider;
            _gatewayNotificationClient = gatewayNotificationClient;
            _pubNubProxy = pubNubProxy;
            _projectGuid = projectGuid;
            _modelGuid = modelGuid;
            _region = region;
            _channelId = string.Empty;
        }

        public async Task<bool> AddObserverAsync(ISyncWithCentralEventObserver observer)
        {
            // Captured before the await, so the call that fetched the channel id is also the one
            // that subscribes to it.
            var needSubscribe = _observers.Count == 0;
            if (needSubscribe)
            {
                _channelId = await GetChannelIdAsync().ConfigureAwait(false);
                // An empty id means the lookup failed and has already been journaled. The observer
                // is not registered and the caller gets false.
                if (string.IsNullOrEmpty(_channelId))
                {
                    return false;
                }
            }
            // Throws on a duplicate ObserverId. The observer is added before subscribing, so the
            // first messages (who is syncing now) reach it.
            lock (_observers)
            {
                _observers.Add(observer.ObserverId, observer);
            }
            if (needSubscribe)
            {
                // Makes one subscription per channel. Later observers share it and receive
                // messages through processMessage.
                _pubNubProxy.SubscribeWithPresence(_channelId, processMessage);
            }
            return true;
        }

        public Task RemoveObserverAsync(Guid observerId)
        {
            lock (_observers)
            {
                _observers.Remove(observerId);
            }
            // Unsubscribes the channel id stored by the first AddObserverAsync. Clearing it makes
            // EmitAsync a journaled no-op until an observer is added again.
            if (_observers.Count == 0)
            {
                _pubNubProxy.Unsubscribe(_channelId);
                _channelId = string.Empty;
            }
            return Task.CompletedTask;
        }

        public Task EmitAsync(bool isSyncInProgress)
        {
            // Emitting without a subscribed channel is journaled and skipped rather than thrown.
            if (string.IsNullOrEmpty(_channelId))
            {
                _controlledApplication.WriteJournalComment($"Sync event is not emitted becuase channel for model {_modelGuid} has not been subscribed.", true);
                return Task.CompletedTask;
            }
            // Publishes sync state as presence state on the channel, not as a message. GetSwcState
            // converts the flag into that state.
            _pubNubProxy.SetState(_channelId, NotificationState.GetSwcState(isSyncInProgress));
            return Task.CompletedTask;
        }

        private void processMessage(NotificationMessage message)
        {
            // Routes each callback by its error code. None marks a data message; any other code is
            // an error notification.
            if (message.Error == NotificationErrors.None)
            {
                processSuccessMessage(message);
            }
            else
            {
                processFailureMessage(message);
            }
        }

        private void processSuccessMessage(NotificationMessage message)
        {
            // Parses once per message. The single event object is then shared by every observer in
            // the copied list.
            var event_ = new SyncWithCentralEvent { Message = message.Parse() };
            // Each observer is isolated by try/catch, but only synchronous throws are caught
            // because the task is not awaited. The observers are told from a copy, since messages
            // arrive on the messaging client's thread while observers come and go.
            List<ISyncWithCentralEventObserver> observers;
            lock (_observers)
            {
                observers = new List<ISyncWithCentralEventObserver>(_observers.Values);
            }
            foreach(var observer in observers)
            {
                try
                {
                    observer.OnEventAsync(event_);
                }
                catch(Exception e)
                {
                    _controlledApplication.WriteJournalComment($"Obsever {observer.ObserverId} fails to handle an event due to error {e.Message}", true);
                }
            }
        }

        private void processFailureMessage(NotificationMessage message)
        {
            EventingError? error = null;
            // Only the channel-expired and network-issue codes reach observers as errors. Any
            // other code is journaled and dropped, and no observer is told.
            if (message.Error == NotificationErrors.ChannelExpired)
            {
                error = new EventingChannelExpiredError();
            }
            else if (message.Error == NotificationErrors.NetworkIssue)
            {
                error = new EventingNetworkError();
            }
            else
            {
                _controlledApplication.WriteJournalComment($"Unsupported Eventing Error {message.Error}", true);
                return;
            }
            List<ISyncWithCentralEventObserver> observers;
            lock (_observers)
            {
                observers = new List<ISyncWithCentralEventObserver>(_observers.Values);
            }
            foreach (var observer in observers)
            {
                try
                {
                    // Every observer receives the same error instance for this message.
                    observer.OnErrorAsync(error);
                }
                catch (Exception e)
                {
                    _controlledApplication.WriteJournalComment($"Obsever {observer.ObserverId} fails to handle an event due to error {e.Message}", true);
                }
            }
        }


        private async Task<string> GetChannelIdAsync()
        {
            // A null or empty region falls back to the configured default region for the gateway
            // client.
            var region = _region;
            if (string.IsNullOrEmpty(_region))
            {
                _controlledApplication.WriteJournalComment($"Region is not specified for {_modelGuid}, targeting default region to get channel.", true);
                region = _cloudConfigurationProvider.DefaultRegion;
            }
            var client = _gatewayNotificationClient.GetClient(region);
            try
            {
                // The channel is identified by the project and model GUIDs taken from the cloud
                // model path.
                var request = new GetChannelRequestV2(_projectGuid, _modelGuid);
                var response = await client.GetChannelV2Async(request).ConfigureAwait(false);
                // A non-success status and a thrown exception both return an empty string, which
                // AddObserverAsync treats as failure. No exception reaches the caller.
                if (!response.IsSuccessStatusCode)
                {
                    _controlledApplication.WriteJournalComment($"Fail to get channel for {_modelGuid}, due to error {response.StatusCode}", true);
                    return string.Empty;
                }
                return response.ChannelId;
            }
            catch (Exception e)
            {
                _controlledApplication.WriteJournalComment($"Fail to get channel for {_modelGuid}, due to error {e.Message}", true);
                return string.Empty;
            }
        }
    }
}

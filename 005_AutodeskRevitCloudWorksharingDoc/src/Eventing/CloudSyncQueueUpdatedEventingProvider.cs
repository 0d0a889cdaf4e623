/*
 * Detects changes to one model's cloud sync queue by polling on a timer, and tells registered
 * observers. The timer stays disarmed until the first observer is added and is disarmed again when
 * the last one is removed. Each tick fetches the queue and raises a SyncQueueUpdatedEvent only
 * when the queue's LastUpdated is newer than the last one notified. A failed request doubles the
 * polling interval up to a cap. The next OK or NotModified reply restores the base interval.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.C4R.Model.Client;
using Autodesk.C4R.Model.Client.DataContracts.SyncQueue;
using Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing.PubNub;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Gateway.Client.Notification;
using Autodesk.Revit.DocumentExtensions.Eventing;
using Autodesk.Revit.DocumentExtensions.Eventing.Events;

namespace Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing
{
    public class CloudSyncQueueUpdatedEventingProvider : ISyncQueueUpdatedEventDispatcher
    {
        /// <summary>
        /// Keyed by ObserverId. Adding an observer whose id is already present makes Dictionary.Add
        /// throw.
        /// </summary>
        private readonly Dictionary<Guid, ISyncQueueUpdatedEventObserver> _observers = new();

        private readonly ICloudWorksharingClientProvider<ISyncQueueClient> _syncQueueClientProvider;
        private readonly ICloudWorksharingJournalLogger _journalLogger;
        private readonly string _region;
        private readonly string _projectId;
        private readonly string _modelUrn;
        /// <summary>
        /// Created with infinite due time and period, so no poll runs before an observer is added.
        /// </summary>
        private readonly Timer _backgroundPolling;

        /// <summary>
        /// Current timer period. It starts at the 2-second base, grows on failed polls toward the
        /// 5-minute cap, and is reset on success.
        /// </summary>
        private TimeSpan _pollingInterval = _pollingIntervals.Item1;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first successful reply whose LastUpdated is later
        /// than that notifies observers.
        /// </summary>
        private DateTime _queueLastUpdateTime = DateTime.MinValue;

        public CloudSyncQueueUpdatedEventingProvider(
            ICloudWorksharingJournalLogger journalLogger,
            ICloudWorksharingClientProvider<ISyncQueueClient> syncQueuelClientProvider,
            string region,
            string projectId,
            string modelUrn)
        {
            _journalLogger = journalLogger;
            _syncQueueClientProvider = syncQueuelClientProvider;
            _region = region;
            _projectId = projectId;
            _modelUrn = modelUrn;

            _backgroundPolling = new Timer(Poll, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        public Task<bool> AddObserverAsync(ISyncQueueUpdatedEventObserver observer)
        {
            // Arms the timer only for the first observer. The first poll happens one full interval
            // later, not immediately, and uses whatever interval the last backoff left.
            if (_observers.Count == 0)
            {
                _backgroundPolling.Change(_pollingInterval, _pollingInterval);
            }
            lock (_observers)
            {
                _observers.Add(observer.ObserverId, observer);
            }
            return Task.FromResult(true);
        }

        public Task RemoveObserverAsync(Guid observerId)
        {
            lock (_observers)
            {
                _observers.Remove(observerId);
            }
            // Disarms the timer once no observers remain. _queueLastUpdateTime is kept, so a later
            // observer is only told about a queue newer than the last one seen.
            if (_observers.Count == 0)
            {
                _backgroundPolling.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs on a thread-pool thread; the observers are told from a copy taken under the
        /// dictionary's lock, while the interval is not synchronized with AddObserverAsync and
        /// RemoveObserverAsync.
        /// </summary>
        private void Poll(object? state)
        {
            var syncQueueClient = _syncQueueClientProvider.GetClient(_region);
            GetSyncQueueResponse? response = null;
            try
            {
                // Blocks this timer thread on the request. An exception, including the
                // AggregateException that Result raises, is journaled and leaves response null,
                // which the next check treats as a failure.
                response = syncQueueClient.GetSyncQueueAsync(new GetSyncQueueRequest { ProjectId = _projectId, ModelUrn = _modelUrn }, CancellationToken.None).Result;
            }
            catch (Exception ex)
            {
                _journalLogger.JournalCollaborationException(nameof(CloudSyncQueueUpdatedEventingProvider), "Fail to get sync queue update.", ex);
            }
            if (response == null || (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NotModified))
            {
                // Doubles the interval and clamps it at the cap. Starting from 2 s, consecutive
                // failures give 4, 8, 16, 32, 64, 128 and 256 s; the next doubling, 512 s, exceeds
                // 300 s, so the interval stays at 5 minutes.
                _pollingInterval = TimeSpan.FromTicks(_pollingInterval.Ticks * 2) < _pollingIntervals.Item2 ? TimeSpan.FromTicks(_pollingInterval.Ticks * 2) : _pollingIntervals.Item2;
                // Using the new interval as the due time as well delays the next poll by the full
                // backed-off period.
                _backgroundPolling.Change(_pollingInterval, _pollingInterval);
                _journalLogger.JournalCollaborationStatus(nameof(CloudSyncQueueUpdatedEventingProvider), $"Fail to get sync queue update {response?.StatusCode}");
                return;
            }

            // Any OK or NotModified reply resets the backoff, even when the queue has not changed.
            if (_pollingInterval != _pollingIntervals.Item1)
            {
                _pollingInterval = _pollingIntervals.Item1;
                _backgroundPolling.Change(_pollingInterval, _pollingInterval);
            }
            // A NotModified reply returns before SyncQueue is read. The timestamp test drops
            // replies that are not newer than the last notified queue, so one update is delivered
            // only once.
            if (response.StatusCode == HttpStatusCode.NotModified || response.SyncQueue.LastUpdated <= _queueLastUpdateTime)
            {
                return;
            }

            // Recorded before notifying, so each LastUpdated value produces at most one round of
            // events.
            _queueLastUpdateTime = response.SyncQueue.LastUpdated;
            List<ISyncQueueUpdatedEventObserver> observers;
            lock (_observers)
            {
                observers = new List<ISyncQueueUpdatedEventObserver>(_observers.Values);
            }
            foreach (var observer in observers)
            {
                // Each observer gets its own event object wrapping the same SyncQueue instance.
                // OnEventAsync is not awaited, so Poll does not wait for observers to finish.
                var event_ = new SyncQueueUpdatedEvent { SyncQueue = response.SyncQueue };
                observer.OnEventAsync(event_);
            }
        }

        /// <summary>
        /// Item1 is the base period that success resets to; Item2 is the cap for the failure
        /// backoff.
        /// </summary>
        private static (TimeSpan, TimeSpan) _pollingIntervals = (TimeSpan.FromSeconds(2), TimeSpan.FromMinutes(5));
    }
}

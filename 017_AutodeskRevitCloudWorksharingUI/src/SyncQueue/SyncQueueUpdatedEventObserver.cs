/*
 * Receives sync queue updates from a cloud model's eventing service, writes each one to the
 * collaboration journal and passes the queue, null included, on to the handler, which decides what
 * to do with it.
 */
using System;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.DocumentExtensions.Eventing;
using Autodesk.Revit.DocumentExtensions.Eventing.Events;

namespace Autodesk.Revit.CloudWorksharing.UI.SyncQueue
{
    /// <summary>
    /// Registered with a cloud model's eventing service: hands each new sync queue to the handler.
    /// </summary>
    public class SyncQueueUpdatedEventObserver : ISyncQueueUpdatedEventObserver
    {
        private readonly ISyncQueueUpdatedHandler _handler;
        private readonly ICloudWorksharingJournalLogger _logger;

        public SyncQueueUpdatedEventObserver(ISyncQueueUpdatedHandler handler, ICloudWorksharingJournalLogger logger)
        {
            _handler = handler;
            _logger = logger;
        }

        /// <summary>
        /// A new id is made for each instance and never changes for the life of the object.
        /// </summary>
        public Guid ObserverId { get; } = Guid.NewGuid();

        public void OnEventAsync(SyncQueueUpdatedEvent evt)
        {
            // The update is journaled before it is handed on; the "O" format writes the round-trip
            // ISO 8601 time.
            _logger.JournalCollaborationStatus("SyncQueueUpdated", evt.SyncQueue == null ? "No queue" : $"Queue updated at {evt.SyncQueue.LastUpdated:O}");
            _handler.HandleSyncQueueUpdated(evt.SyncQueue);
        }
    }
}

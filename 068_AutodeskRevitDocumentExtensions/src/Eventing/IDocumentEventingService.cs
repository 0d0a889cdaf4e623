/*
 * Declares per-document async operations: sync-with-central and sync-queue observers register
 * against a document, are removed by observer id, and this user's sync state is reported.
 */
using System;
using System.Threading.Tasks;

using Autodesk.Revit.DB;

namespace Autodesk.Revit.DocumentExtensions.Eventing
{
  /// <summary>
  /// Per-model events: who synchronizes with central, and when the sync queue changes.
  /// </summary>
  public interface IDocumentEventingService
  {
    Task<bool> RegisterSyncWithCentralEventObserverAsync(Document document, ISyncWithCentralEventObserver observer);

    /// <summary>
    /// Takes the Guid the observer exposes as ObserverId, not the observer itself.
    /// </summary>
    Task UnregisterSyncWithCentralEventObserverAsync(Document document, Guid observerId);

    Task ReportSyncWithCentralEventAsync(Document document, bool isSyncInProgress);

    Task<bool> RegisterSyncQueueUpdatedEventObserverAsync(Document document, ISyncQueueUpdatedEventObserver observer);

    Task UnregisterSyncQueueUpdatedEventObserverAsync(Document document, Guid observerId);
  }
}

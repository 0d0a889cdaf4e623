using System;

using Autodesk.Revit.DocumentExtensions.Eventing.Events;

namespace Autodesk.Revit.DocumentExtensions.Eventing
{
  /// <summary>
  /// Receives the updates of a model's sync queue.
  /// </summary>
  public interface ISyncQueueUpdatedEventObserver
  {
    Guid ObserverId { get; }

    void OnEventAsync(SyncQueueUpdatedEvent evt);
  }
}

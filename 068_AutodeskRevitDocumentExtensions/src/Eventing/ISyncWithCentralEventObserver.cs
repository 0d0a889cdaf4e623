using System;

using Autodesk.Revit.DocumentExtensions.Eventing.Events;

namespace Autodesk.Revit.DocumentExtensions.Eventing
{
  /// <summary>
  /// Receives the sync-with-central events and eventing errors of a model.
  /// </summary>
  public interface ISyncWithCentralEventObserver
  {
    Guid ObserverId { get; }

    void OnEventAsync(SyncWithCentralEvent evt);

    void OnErrorAsync(EventingError err);
  }
}

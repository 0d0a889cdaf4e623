using System;
using System.Threading.Tasks;

namespace Autodesk.Revit.DocumentExtensions.Eventing
{
  /// <summary>
  /// Hands the sync-queue updates of one model to its observers.
  /// </summary>
  public interface ISyncQueueUpdatedEventDispatcher
  {
    Task<bool> AddObserverAsync(ISyncQueueUpdatedEventObserver observer);

    Task RemoveObserverAsync(Guid observerId);
  }
}

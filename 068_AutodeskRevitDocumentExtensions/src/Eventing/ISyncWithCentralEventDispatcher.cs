using System;
using System.Threading.Tasks;

namespace Autodesk.Revit.DocumentExtensions.Eventing
{
  /// <summary>
  /// Hands the sync-with-central events of one model to its observers.
  /// </summary>
  public interface ISyncWithCentralEventDispatcher
  {
    Task<bool> AddObserverAsync(ISyncWithCentralEventObserver observer);

    Task RemoveObserverAsync(Guid observerId);
  }
}

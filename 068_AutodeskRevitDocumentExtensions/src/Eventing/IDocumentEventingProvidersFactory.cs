using Autodesk.Revit.DB;

namespace Autodesk.Revit.DocumentExtensions.Eventing
{
  /// <summary>
  /// Creates the eventing providers of one document, for the model type it is registered under.
  /// </summary>
  public interface IDocumentEventingProvidersFactory
  {
    (ISyncWithCentralEventDispatcher, ISyncWithCentrralEventEmitter) CreateSyncWithCentralEventDispatcherAndEmitter(Document document);

    ISyncQueueUpdatedEventDispatcher CreateSyncQueueUpdatedEventDispatcher(Document document);

    void InitializeSyncWithCentralEventing_Temp(object config, string userId, string userName);

    void CleanupSycnWithCentralEventing_Temp();
  }
}

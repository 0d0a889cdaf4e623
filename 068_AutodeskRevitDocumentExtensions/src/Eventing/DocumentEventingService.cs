/*
 * Keeps one set of sync event providers for each model, keyed by the Guid from GetModelGuid, so
 * observers can subscribe to sync-with-central and sync-queue-updated events and reports reach
 * them. The providers live in the shared document data accessor under keys built from this class's
 * full name. The factory registered for the document's ModelType builds them lazily. Registering
 * an observer or reporting a sync creates the providers on first use; unregistering only looks
 * them up and writes a journal comment instead when none exist.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Autodesk.Revit.DB;

namespace Autodesk.Revit.DocumentExtensions.Eventing
{
  public class DocumentEventingService : IDocumentEventingService, IDocumentService
  {
    /// <summary>
    /// Store for the providers of each model; an entry is found by the model Guid plus one of the
    /// two keys below.
    /// </summary>
    private readonly IExtendedDocumentDataAccessor _documentDataAccessor;
    /// <summary>
    /// Chooses the provider factory by the document's ModelType, so each model kind can supply its
    /// own dispatcher and emitter.
    /// </summary>
    private readonly IServiceDictionary<ModelType, IDocumentEventingProvidersFactory> _documentEventingProvidersFactory;

    /// <summary>
    /// Prefixing with the class's full name keeps these keys apart from other data the accessor
    /// holds for the same model.
    /// </summary>
    private readonly string _syncWithCentralEventingProvidersKey =
      typeof(DocumentEventingService).FullName + "-SyncWithCentralEventingProviders";

    private readonly string _syncQueueUpdatedEventingProvidersKey =
      typeof(DocumentEventingService).FullName + "-SyncQueueUpdatedEventingProviders";

    public DocumentEventingService(IExtendedDocumentDataAccessor documentDataAccessor,
      IServiceDictionary<ModelType, IDocumentEventingProvidersFactory> documentEventingProvidersFactory)
    {
      _documentDataAccessor = documentDataAccessor;
      _documentEventingProvidersFactory = documentEventingProvidersFactory;
    }

    public async Task<bool> RegisterSyncWithCentralEventObserverAsync(Document document,
      ISyncWithCentralEventObserver observer)
    {
      // With toAdd true, the first registration for a model also builds its dispatcher and
      // emitter.
      var (dispatcher, emitter) = GetSyncWithCentralEventingProviders(document, toAdd: true);
      return await dispatcher.AddObserverAsync(observer).ConfigureAwait(false);
    }

    public async Task UnregisterSyncWithCentralEventObserverAsync(Document document, Guid observerId)
    {
      // The null-conditional covers a model whose providers were never created, so nothing is
      // built just to unregister.
      var dispatcher = GetSyncWithCentralEventingProviders(document, toAdd: false)?.Item1;
      if(dispatcher == null)
      {
        document.Application.WriteJournalComment($"No SyncWithCentralEventing dispatcher has been created from model {document.GetModelGuid()}, so ignore unreistering observer {observerId}", true);
        return;
      }
      await dispatcher.RemoveObserverAsync(observerId).ConfigureAwait(false);
    }

    public async Task ReportSyncWithCentralEventAsync(Document document, bool isSyncInProgress)
    {
      // Reporting also creates the providers if absent, so an emit can happen before any observer
      // has registered; only the emitter is used here.
      var (dispatcher, emitter) = GetSyncWithCentralEventingProviders(document, toAdd: true);
      await emitter.EmitAsync(isSyncInProgress).ConfigureAwait(false);
    }

    public async Task<bool> RegisterSyncQueueUpdatedEventObserverAsync(Document document,
      ISyncQueueUpdatedEventObserver observer)
    {
      var dispatcher = GetSyncQueueUpdatedEventDispatcher(document, toAdd: true);
      return await dispatcher.AddObserverAsync(observer).ConfigureAwait(false);
    }

    public async Task UnregisterSyncQueueUpdatedEventObserverAsync(Document document, Guid observerId)
    {
      var dispatcher = GetSyncQueueUpdatedEventDispatcher(document, toAdd: false);
      if (dispatcher == null)
      {
        document.Application.WriteJournalComment($"No SyncQueueUpdatedEventing dispatcher has been created from model {document.GetModelGuid()}, so ignore unreistering observer {observerId}", true);
        return;
      }
      await dispatcher.RemoveObserverAsync(observerId).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns the dispatcher and emitter pair for the document's model; with toAdd false it
    /// returns null when no pair was stored.
    /// </summary>
    private Tuple<ISyncWithCentralEventDispatcher, ISyncWithCentrralEventEmitter>
      GetSyncWithCentralEventingProviders(Document document, bool toAdd)
    {
      var modelGuid = document.GetModelGuid();

      if (!toAdd)
      {
        var getExistingProviders =
          _documentDataAccessor.Get<Tuple<ISyncWithCentralEventDispatcher, ISyncWithCentrralEventEmitter>>(modelGuid,
            _syncWithCentralEventingProvidersKey);
        return getExistingProviders;
      }

      // ConcurrentDictionary.GetOrAdd may run this factory more than once under concurrent first
      // calls, but only one result is stored and handed to every caller.
      var providers = _documentDataAccessor.GetOrAddData(modelGuid, _syncWithCentralEventingProvidersKey,
        new Func<string, Tuple<ISyncWithCentralEventDispatcher, ISyncWithCentrralEventEmitter>>(key =>
        {
          // Throws ArgumentException rather than storing providers if the factory is invoked for
          // any key other than the one it was built for.
          if (key != _syncWithCentralEventingProvidersKey)
          {
            throw new ArgumentException($"{key} != {_syncWithCentralEventingProvidersKey}");
          }

          var modelType = document.GetModelType();
          var eventProviders =
            _documentEventingProvidersFactory[modelType].CreateSyncWithCentralEventDispatcherAndEmitter(document);
          // ToTuple turns the factory's pair into a Tuple reference type. This meets the
          // accessor's class constraint and matches the exact type Get later casts to with as.
          return eventProviders.ToTuple();
        }));
      return providers;
    }

    /// <summary>
    /// Same lazy lookup as above, but only a dispatcher is stored here; no emitter is created for
    /// queue updates.
    /// </summary>
    private ISyncQueueUpdatedEventDispatcher GetSyncQueueUpdatedEventDispatcher(Document document, bool toAdd)
    {
      var modelGuid = document.GetModelGuid();

      if (!toAdd)
      {
        var getExistingProviders =
          _documentDataAccessor.Get<ISyncQueueUpdatedEventDispatcher>(modelGuid,
            _syncQueueUpdatedEventingProvidersKey);
        return getExistingProviders;
      }

      var providers = _documentDataAccessor.GetOrAddData(modelGuid, _syncQueueUpdatedEventingProvidersKey,
        new Func<string, ISyncQueueUpdatedEventDispatcher>(key =>
        {
          if (key != _syncQueueUpdatedEventingProvidersKey)
          {
            throw new ArgumentException($"{key} != {_syncQueueUpdatedEventingProvidersKey}");
          }

          var modelType = document.GetModelType();
          return _documentEventingProvidersFactory[modelType].CreateSyncQueueUpdatedEventDispatcher(document);
        }));
      return providers;
    }
  }
}

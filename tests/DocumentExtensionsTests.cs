using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.DocumentExtensions;
using Autodesk.Revit.DocumentExtensions.Eventing;
using Autodesk.Revit.DocumentExtensions.Eventing.Events;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class DocumentExtensionsTests
    {
        /// <summary>
        /// One project GUID is shared by every cloud model built here, so the classification test
        /// can compare against it.
        /// </summary>
        private static readonly Guid ProjectGuid = Guid.NewGuid();

        /// <summary>
        /// Builds a cloud model whose central entry holds the shared project GUID and the given
        /// model GUID, with a new creation GUID on each call.
        /// </summary>
        private static JObject CloudModel(Guid modelGuid) => new JObject
        {
            ["title"] = "Cloud", ["elements"] = new JArray(), ["creationGuid"] = Guid.NewGuid(),
            ["central"] = JObject.FromObject(new { cloud = true, region = "EMEA", projectGuid = ProjectGuid, modelGuid }),
        };

        /// <summary>A factory as a model type's add-in registers it; it counts what it creates.</summary>
        private class Factory : IDocumentEventingProvidersFactory
        {
            /// <summary>
            /// Every provider made by either method is kept here, in order of creation.
            /// </summary>
            public readonly List<Provider> Created = new List<Provider>();

            /// <summary>
            /// One Provider serves as both dispatcher and emitter, so the observers registered and
            /// the flags emitted land on the same object.
            /// </summary>
            public (ISyncWithCentralEventDispatcher, ISyncWithCentrralEventEmitter) CreateSyncWithCentralEventDispatcherAndEmitter(Document document)
            {
                var provider = new Provider();
                Created.Add(provider);
                return (provider, provider);
            }

            /// <summary>
            /// The sync queue gets a separate Provider, which is why a second one shows up in
            /// Created.
            /// </summary>
            public ISyncQueueUpdatedEventDispatcher CreateSyncQueueUpdatedEventDispatcher(Document document)
            {
                var provider = new Provider();
                Created.Add(provider);
                return provider;
            }

            /// <summary>
            /// Both setup and cleanup are no-ops, as the tests never check them.
            /// </summary>
            public void InitializeSyncWithCentralEventing_Temp(object config, string userId, string userName) { }

            public void CleanupSycnWithCentralEventing_Temp() { }
        }

        private class Provider : ISyncWithCentralEventDispatcher, ISyncWithCentrralEventEmitter, ISyncQueueUpdatedEventDispatcher
        {
            public readonly List<Guid> Observers = new List<Guid>();
            public readonly List<bool> Emitted = new List<bool>();

            /// <summary>
            /// Both observer kinds record their id into one list and report success, which the
            /// service's register calls hand back.
            /// </summary>
            public Task<bool> AddObserverAsync(ISyncWithCentralEventObserver observer) { Observers.Add(observer.ObserverId); return Task.FromResult(true); }
            public Task<bool> AddObserverAsync(ISyncQueueUpdatedEventObserver observer) { Observers.Add(observer.ObserverId); return Task.FromResult(true); }
            /// <summary>
            /// Removing an id that is not present changes nothing.
            /// </summary>
            public Task RemoveObserverAsync(Guid observerId) { Observers.Remove(observerId); return Task.CompletedTask; }
            public Task EmitAsync(bool isSyncInProgress) { Emitted.Add(isSyncInProgress); return Task.CompletedTask; }
        }

        private class Observer : ISyncWithCentralEventObserver, ISyncQueueUpdatedEventObserver
        {
            /// <summary>
            /// A fresh id for each observer, used to unregister it later.
            /// </summary>
            public Guid ObserverId { get; } = Guid.NewGuid();
            public void OnEventAsync(SyncWithCentralEvent evt) { }
            public void OnErrorAsync(EventingError err) { }
            public void OnEventAsync(SyncQueueUpdatedEvent evt) { }
        }

        [Fact]
        public void EventingFansOutThroughTheFactoryOfTheModelsType()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "Autodesk.Revit.DocumentExtensions"))
            {
                var factory = new Factory();
                // Registering under Cloud matches the type that CloudModel documents are
                // classified as.
                session.Application.GetExtendedApiService<IServiceDictionary<ModelType, IDocumentEventingProvidersFactory>>().Add(ModelType.Cloud, factory);
                var document = session.Open(CloudModel(Guid.NewGuid())).Document;
                var service = session.Application.GetExtendedApiService<IDocumentEventingService>();
                var observer = new Observer();

                Assert.True(service.RegisterSyncWithCentralEventObserverAsync(document, observer).Result);
                // The reported flag reaches the emitter, as checked below.
                Assert.Equal("null", session.Run("IDocumentEventingService.ReportSyncWithCentralEventAsync:true"));
                // One dispatcher and emitter for the model, made on the first call and kept.
                var provider = Assert.Single(factory.Created);
                Assert.Equal(new[] { observer.ObserverId }, provider.Observers);
                Assert.Equal(new[] { true }, provider.Emitted);
                service.UnregisterSyncWithCentralEventObserverAsync(document, observer.ObserverId).Wait();
                Assert.Empty(provider.Observers);

                // The sync queue has a dispatcher of its own.
                Assert.True(service.RegisterSyncQueueUpdatedEventObserverAsync(document, observer).Result);
                // The queue observer causes the second creation.
                Assert.Equal(2, factory.Created.Count);
                service.UnregisterSyncQueueUpdatedEventObserverAsync(document, observer.ObserverId).Wait();
                Assert.Empty(factory.Created[1].Observers);
            }
            Assert.Contains("extended API: registers IDocumentEventingService as DocumentEventingService", output.ToString());
        }

        [Fact]
        public void AModelTypeWithoutAFactoryFailsAndUnregisteringCreatesNothing()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "Autodesk.Revit.DocumentExtensions"))
            {
                // The plain test model has no central entry, so it is Local, and no factory is
                // registered for that type.
                var document = session.Open(TestHost.Model()).Document;
                Assert.Equal("failed: NotImplementedException: IDocumentEventingProvidersFactory for Local is not implemented.",
                    session.Run("IDocumentEventingService.ReportSyncWithCentralEventAsync:false"));
                // Unregistering when no dispatcher exists only logs a message and creates none.
                session.Application.GetExtendedApiService<IDocumentEventingService>().UnregisterSyncQueueUpdatedEventObserverAsync(document, Guid.NewGuid()).Wait();
                session.Application.GetExtendedApiService<IDocumentEventingService>().UnregisterSyncWithCentralEventObserverAsync(document, Guid.NewGuid()).Wait();
                var dictionary = session.Application.GetExtendedApiService<IServiceDictionary<ModelType, IDocumentEventingProvidersFactory>>();
                dictionary.Add(ModelType.Cloud, new Factory());
                // The dictionary refuses a second factory for the same model type.
                Assert.Throws<ArgumentException>(() => dictionary.Add(ModelType.Cloud, new Factory()));
            }
            Assert.Contains("No SyncQueueUpdatedEventing dispatcher has been created from model", output.ToString());
            Assert.Contains("No SyncWithCentralEventing dispatcher has been created from model", output.ToString());
        }

        [Fact]
        public void DocumentsAreClassifiedByTheirCentralModel()
        {
            using (var session = TestHost.Start(new StringWriter(), "Autodesk.Revit.DocumentExtensions"))
            {
                var modelGuid = Guid.NewGuid();
                var cloud = session.Open(CloudModel(modelGuid)).Document;
                Assert.Equal(ModelType.Cloud, cloud.GetModelType());
                Assert.Equal(ProjectGuid, cloud.GetProjectGuid());
                Assert.Equal(modelGuid, cloud.GetModelGuid());

                var server = TestHost.Model();
                // A server path with server set is classified as SingleUser: the project GUID is
                // empty, but the model GUID still comes from the central entry.
                server["central"] = JObject.FromObject(new { path = "RSN://host/Tower.rvt", server = true, modelGuid });
                var serverDocument = session.Open(server).Document;
                Assert.Equal(ModelType.SingleUser, serverDocument.GetModelType());
                Assert.Equal(Guid.Empty, serverDocument.GetProjectGuid());
                Assert.Equal(modelGuid, serverDocument.GetModelGuid());

                // A file central model counts as local, and a local model is keyed by its creation GUID.
                var file = TestHost.Model();
                // A central path on disk alone leaves the model Local.
                file["central"] = JObject.FromObject(new { path = "/models/Tower.rvt" });
                var fileDocument = session.Open(file).Document;
                Assert.Equal(ModelType.Local, fileDocument.GetModelType());
                Assert.Equal(fileDocument.CreationGUID, fileDocument.GetModelGuid());
            }
        }

        [Fact]
        public void ModelDataIsKeptPerModelUntilItsKeyIsRemoved()
        {
            using (var session = TestHost.Start(new StringWriter(), "Autodesk.Revit.DocumentExtensions"))
            {
                var data = session.Application.GetExtendedApiService<IExtendedDocumentDataAccessor>();
                var model = Guid.NewGuid();
                // A key never stored reads as null.
                Assert.Null(data.Get<string>(model, "a"));
                Assert.Equal("first", data.GetOrAddData(model, "a", key => "first"));
                // An existing value is returned and the second factory is not used.
                Assert.Equal("first", data.GetOrAddData(model, "a", key => "second"));
                // The factory receives the key, so the value stored for "b" is "b!".
                data.GetOrAddData(model, "b", key => key + "!");
                // Another type under the key reads as nothing.
                Assert.Null(data.Get<List<string>>(model, "a"));
                // Data is kept per model GUID, so another model sees nothing.
                Assert.Null(data.Get<string>(Guid.NewGuid(), "a"));
                // Removing one key leaves the other keys of the model in place.
                data.Remove(model, "a");
                Assert.Null(data.Get<string>(model, "a"));
                Assert.Equal("b!", data.Get<string>(model, "b"));
            }
        }
    }
}

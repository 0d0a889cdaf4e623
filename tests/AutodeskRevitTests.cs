/*
 * Exercises the host's external data API directly, without an add-in. It covers link types and
 * their instances in a document, the property bags of ExternalDataType, the static command
 * registry, built-in command ids, and a registered server that the manager calls back. Link types
 * are added under a server id, instances point to their type through the ExternalDataLinkTypeId
 * parameter, and lookups filter by that server id. ObjectServer plays an outside data provider
 * that records or answers the calls the manager makes to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Part 029, the host API's outside-data extension, as the parts that call it use it.</summary>
    public class AutodeskRevitTests
    {
        /// <summary>
        /// Server id that every test link is filed under. Links added with another server id are
        /// left out of lookups made with this one.
        /// </summary>
        private static readonly Guid Server = new Guid("4ba88162-e72e-4901-b446-1e25081ad74a");

        /// <summary>
        /// Each call passes a new Guid as the first argument, so no two results share it.
        /// </summary>
        private static ExternalDataType Data(string name) =>
            new ExternalDataType(Guid.NewGuid(), Server, new Dictionary<string, string> { ["Name"] = name, ["PathType"] = "Cloud" });

        [Fact]
        public void LinkTypesAndTheirInstancesAreKeptInTheModel()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                var document = session.Open(TestHost.Model()).Document;
                // AddLink creates a link type element and returns its id. The second type is filed
                // under a random server id and must survive the removal below.
                var typeId = ExternalDataTypeManager.AddLink(document, Data("Site"));
                var other = ExternalDataTypeManager.AddLink(document, new ExternalDataType(Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>()));
                var instance = new Element(document);
                // Setting the type id parameter is what makes this plain element an instance of
                // the link type.
                instance.ParameterStore["ExternalDataLinkTypeId"] = typeId;
                var instanceId = document.AddElement(instance);

                // Only types filed under Server come back, so the other type is left out.
                var types = ExternalDataTypeManager.GetExternalDataTypes(document, Server);
                Assert.Equal(new[] { typeId }, types.Keys);
                Assert.Equal("Site", types[typeId].GetProperty("Name"));
                Assert.Equal(new[] { instanceId }, ExternalDataTypeManager.GetInstancesOfExternalDataType(document, types[typeId]));
                Assert.Equal(new[] { instanceId }, ExternalDataTypeManager.GetExternalDataTypeInstances(document, Server).Keys);

                var edt = types[typeId];
                edt.SetProperty("PathType", "Relative");
                // UpdateExternalDataTypeForLink writes the changed property to the type element,
                // and the save below carries it.
                ExternalDataTypeManager.UpdateExternalDataTypeForLink(document, typeId, edt);
                var saved = session.Save();
                // The saved model holds the link type's data, so it reads back the same.
                var reopened = session.Open(saved).Document;
                // The instance id is enough: the manager follows the instance's type parameter to
                // the link type.
                Assert.Equal("Relative", ExternalDataTypeManager.GetExternalDataType(reopened, instanceId).GetProperty("PathType"));

                // Removing a link type also removes its instances, while the type under the other
                // server stays.
                ExternalDataTypeManager.RemoveLinkType(reopened, typeId);
                Assert.Empty(ExternalDataTypeManager.GetExternalDataTypes(reopened, Server));
                Assert.Null(reopened.GetElement(instanceId));
                Assert.NotNull(reopened.GetElement(other));
            }
        }

        [Fact]
        public void AnElementThatIsNoLinkTypeIsRefused()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                var document = session.Open(TestHost.Model(JObject.FromObject(new { id = 3, @class = "Element", name = "Wall" }))).Document;
                // A plain element gives null for its type, and UnloadLink throws the API's
                // ArgumentException rather than returning.
                Assert.Null(ExternalDataTypeManager.GetExternalDataType(document, new ElementId(3)));
                Assert.Throws<Autodesk.Revit.Exceptions.ArgumentException>(() => ExternalDataTypeManager.UnloadLink(document, new ElementId(3)));
            }
        }

        [Fact]
        public void PropertiesHandedOutAreCopies()
        {
            var data = Data("Site");
            // The dictionary handed out is a copy, so writing to it leaves the type's own Name
            // unchanged.
            data.GetPropertiesInformation()["Name"] = "Changed";
            Assert.Equal("Site", data.GetProperty("Name"));
            // An absent key reads as an empty string, not null or an exception.
            Assert.Equal(string.Empty, data.GetProperty("Missing"));
        }

        [Fact]
        public void RegisteredCommandsKeepTheStateTheyWereRegisteredWith()
        {
            var main = new Guid("43D36E69-E40A-4DE8-A9D3-A5FE7B050DAD");
            var second = Guid.NewGuid();
            // Registration keeps the values the command had at that moment. The changes below go
            // to the same object, yet the first entry keeps the name Place and stays not
            // executable.
            var command = new ExternalDataManagerCommand(new ExternalDataManagerCommandId(main)) { Executable = false, Name = "Place" };
            ExternalDataManagerCommand.RegisterCommand(command);
            // The same object registered again under another id, as the data providers do.
            command.Id = new ExternalDataManagerCommandId(second);
            command.Name = "Origin to origin";
            command.Executable = true;
            // Registering again with the new id, name and flag adds a second entry.
            ExternalDataManagerCommand.RegisterCommand(command);

            var all = ExternalDataManagerUtils.GetAllCommands();
            var first = all.Single(c => c.Id.Guid == main);
            Assert.Equal("Place", first.Name);
            Assert.False(first.Executable);
            Assert.True(all.Single(c => c.Id.Guid == second).Executable);
        }

        [Fact]
        public void BuiltInCommandIdsReadTheirComponentForm()
        {
            // Built-in ids are fixed Guids. == and != compare ids by their Guid, which is why a
            // newly built id equals Add.
            var add = ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Add;
            Assert.Equal(new Guid("ee9720eb-6bd9-4829-82f1-922f86329d84"), add.Guid);
            Assert.True(add == new ExternalDataManagerCommandId(add.Guid));
            Assert.True(add != ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Remove);

            // A tool keeps the child ids it was given, and ReloadFrom's Guid is read back from
            // that list.
            var tool = new ExternalDataManagerTool(ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Reload);
            tool.SetChildCommandIds(new List<ExternalDataManagerCommandId> { ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.ReloadFrom });
            Assert.Equal(new Guid("5848fb11-7961-4edb-a749-e581f3321094"), tool.GetChildCommandIds().Single().Guid);
            // A data item id holds a plain long that GetId returns unchanged.
            Assert.Equal(42L, new ExternalDataManagerDataItem(new ExternalDataManagerDataItemId(42)).GetId().Id);
        }

        /// <summary>A server of outside data whose objects are ids by key, as the host hands them to it.</summary>
        private class ObjectServer : IExternalDataTypeServer
        {
            /// <summary>
            /// Outside object ids. An object's key is its index in this list, so door-7 is key 1
            /// and an unknown id gives -1.
            /// </summary>
            public readonly List<string> Objects = new List<string> { "wall-1", "door-7" };
            /// <summary>
            /// What GetNewExternalDataType returns. Null, as at first, means the user picked
            /// nothing.
            /// </summary>
            public ExternalDataType Picked;
            /// <summary>
            /// Records the handle type id of the last update request so the test can check it.
            /// </summary>
            public ElementId UpdateRequested;
            public Guid GetServerId() => Server;
            public Autodesk.Revit.DB.ExternalService.ExternalServiceId GetServiceId() => Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.ExternalDataTypeService;
            public string GetName() => "objects";
            public string GetVendorId() => "test";
            public string GetDescription() => "objects";
            public ExternalDataType GetNewExternalDataType(Document doc, bool isLocal, ExternalDataType curData) => Picked;
            public void RequestUpdateToLatestExternalData(Document doc, ElementId handleTypeId, ExternalDataType data) => UpdateRequested = handleTypeId;
            public int GetObjectKey(ExternalDataType data, string externalObjectId) => Objects.IndexOf(externalObjectId);
            /// <summary>
            /// Prefixes the id, so the test can tell that the original id came from this server.
            /// </summary>
            public string GetExternalObjectOriginalId(ExternalDataType data, int objectKey) => "original:" + Objects[objectKey];
            /// <summary>
            /// The remaining members throw NotSupportedException, so a call to any of them fails
            /// the test that made it.
            /// </summary>
            public IList<ExternalDataPropertyInfo> GetTypePropertiesNames() => throw new NotSupportedException();
            public ExternalDataType GetNewExternalDataType(Document doc, string filePath, Autodesk.Revit.DB.ExternalData.CoordinationModelLinkOptions linkOptions, Transform initialTrf) => throw new NotSupportedException();
            public ExternalDataType GetNewExternalDataType(Document doc, string accountId, string projectId, string fileId, string viewName, Autodesk.Revit.DB.ExternalData.CoordinationModelLinkOptions linkOptions, Transform initialTrf, out string exceptionMessage) => throw new NotSupportedException();
            public void DataRemoved(Document doc, ExternalDataType data) => throw new NotSupportedException();
            public void Draw(Document doc, View view, DisplayStyle displayStyle, ExternalDataType data, ElementId handleInstanceId) => throw new NotSupportedException();
            public Outline GetOutline(Document doc, View view, ExternalDataType data) => throw new NotSupportedException();
            public ExternalDataTypeStatus GetStatus(Document doc, ElementId handleTypeId, ExternalDataType data) => throw new NotSupportedException();
            public ExternalDataType GetLatestExternalData(ElementId handleTypeId, ExternalDataType data) => throw new NotSupportedException();
            public bool UpdateToLatestExternalData(Document doc, ElementId handleTypeId, ExternalDataType data) => throw new NotSupportedException();
            public void DataUnloaded(Document doc, ElementId handleTypeId, ExternalDataType data) => throw new NotSupportedException();
            public void DataReloaded(Document doc, ElementId handleTypeId, ExternalDataType curData, ExternalDataType newData) => throw new NotSupportedException();
            public IList<int> PickPoint(Document doc, View view, ExternalDataType data, ElementId handleInstanceId, int xCoord, int yCoord, double pickEps) => throw new NotSupportedException();
            public IList<int> PickBox(Document doc, View view, ExternalDataType data, ElementId handleInstanceId, int xCoordMin, int yCoordMin, int xCoordMax, int yCoordMax) => throw new NotSupportedException();
            public bool OverrideGraphicsColor(Document doc, View view, ExternalDataType data, ElementId handleInstanceId, IList<int> objectIds, Color color) => throw new NotSupportedException();
            public IList<ExternalDataPropertyInfo> GetAllParameters(ExternalDataType data) => throw new NotSupportedException();
            public bool ResetGraphicsColorOverride(Document doc, View view, ExternalDataType data, ElementId handleInstanceId, IList<int> objectIds) => throw new NotSupportedException();
            public bool Selected(bool selected, Document doc, ExternalDataType data, ElementId handleInstanceId, IList<int> objectIds) => throw new NotSupportedException();
            public bool Preselected(bool preselected, Document doc, View view, ExternalDataType data, ElementId handleInstanceId, int objectId) => throw new NotSupportedException();
            public IList<ExternalDataPropertyInfo> GetObjectParameters(ExternalDataType data, int objectKey) => throw new NotSupportedException();
            public string GetParameterValue(ExternalDataType data, int objectKey, string paramCategory, string paramInternalName) => throw new NotSupportedException();
            public string GetExternalObjectId(ExternalDataType data, int objectKey) => throw new NotSupportedException();
            public void UpdateOnDocumentOpened(Document doc) => throw new NotSupportedException();
            public ExternalDataType CreateExternalDataTypeFromSourceId(Document doc, string sourceId) => throw new NotSupportedException();
            public string GetObjectCategory(ExternalDataType data, int objectKey) => throw new NotSupportedException();
            public string GetTopicId() => throw new NotSupportedException();
            public bool AdjustLocalPointForMirroring(Document doc, View view, ElementId handleInstanceId, XYZ inPoint, out XYZ adjustedPoint) => throw new NotSupportedException();
        }

        [Fact]
        public void AddedLinksAndTheirOutsideObjectsGoThroughTheRegisteredServer()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                var document = session.Open(TestHost.Model()).Document;
                var server = new ObjectServer();
                // No server registered yet, then nothing picked: nothing is linked.
                Assert.Equal(ElementId.InvalidElementId, ExternalDataTypeManager.OnAddLink_Click(document, Server, true));
                // The service is looked up by the id the server itself reports.
                Autodesk.Revit.DB.ExternalService.ExternalServiceRegistry.GetService(server.GetServiceId()).AddServer(server);
                Assert.Equal(ElementId.InvalidElementId, ExternalDataTypeManager.OnAddLink_Click(document, Server, true));

                server.Picked = new ExternalDataType(Guid.NewGuid(), Server, new Dictionary<string, string> { ["Name"] = "Site", ["ItemId"] = "lineage-1" });
                // The picked type is added as a link type. The returned id is that of its
                // instance, whose type id leads back to the type.
                var instanceId = ExternalDataTypeManager.OnAddLink_Click(document, Server, true);
                var typeId = document.GetElement(instanceId).GetTypeId();
                Assert.Equal(new[] { typeId }, ExternalDataTypeManager.GetExternalDataTypes(document, Server).Keys);
                Assert.True(ExternalDataTypeManager.IsLinkLoaded(document, typeId));

                // Finding an outside object takes its id and the link's ItemId. Here door-7 has
                // key 1 in the linked instance, and the result is a reference to that instance.
                var reference = ExternalDataTypeManager.GetReferenceOfExternalObject(document, "door-7", "lineage-1");
                Assert.Equal(instanceId, reference.ElementId);
                Assert.Equal("original:door-7", ExternalDataTypeManager.GetOriginalExternalId(document, reference));
                // Another ItemId matches no link, and roof-1 has key -1, so both lookups give
                // null.
                Assert.Null(ExternalDataTypeManager.GetReferenceOfExternalObject(document, "door-7", "lineage-2"));
                Assert.Null(ExternalDataTypeManager.GetReferenceOfExternalObject(document, "roof-1", "lineage-1"));
                // A reference to the element itself carries no outside object, so it has no
                // original id and gives an empty string.
                Assert.Equal(string.Empty, ExternalDataTypeManager.GetOriginalExternalId(document, new Reference(document.GetElement(instanceId))));

                // Begin only hands the request to the server, which records the type id.
                ExternalDataTypeManager.BeginUpdateLinkToLatestExternalData(document, typeId);
                Assert.Equal(typeId, server.UpdateRequested);
                // A null type id is refused with the API's ArgumentException.
                Assert.Throws<Autodesk.Revit.Exceptions.ArgumentException>(() => ExternalDataTypeManager.BeginUpdateLinkToLatestExternalData(document, null));
            }
        }

        [Fact]
        public void TemporaryOverridesAreKeptPerDocument()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                var first = session.Open(TestHost.Model()).Document;
                var second = session.Open(TestHost.Model()).Document;
                // The manager is one shared instance, and overrides are filed by document, so
                // those added on first don't show on second.
                var manager = LightboxClientManager.GetInstance();
                manager.AddTemporaryGraphicsOverrides(first, new HashSet<ElementId> { new ElementId(5), new ElementId(6) });
                Assert.False(manager.HasAnyTemporaryGraphicsOverrides(second));
                // What is handed out is a copy: changing it leaves the overrides as they are.
                manager.GetTemporaryGraphicsOverrides(first).Clear();
                // Of 5 and 6, only 6 is left, because removal takes just the ids given.
                manager.RemoveTemporaryGraphicsOverrides(first, new HashSet<ElementId> { new ElementId(5) });
                Assert.Equal(new[] { new ElementId(6) }, manager.GetTemporaryGraphicsOverrides(first));
            }
        }
    }
}

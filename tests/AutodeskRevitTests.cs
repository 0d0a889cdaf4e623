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
        private static readonly Guid Server = new Guid("4ba88162-e72e-4901-b446-1e25081ad74a");

        private static ExternalDataType Data(string name) =>
            new ExternalDataType(Guid.NewGuid(), Server, new Dictionary<string, string> { ["Name"] = name, ["PathType"] = "Cloud" });

        [Fact]
        public void LinkTypesAndTheirInstancesAreKeptInTheModel()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                var document = session.Open(TestHost.Model()).Document;
                var typeId = ExternalDataTypeManager.AddLink(document, Data("Site"));
                var other = ExternalDataTypeManager.AddLink(document, new ExternalDataType(Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>()));
                var instance = new Element(document);
                instance.ParameterStore["ExternalDataLinkTypeId"] = typeId;
                var instanceId = document.AddElement(instance);

                var types = ExternalDataTypeManager.GetExternalDataTypes(document, Server);
                Assert.Equal(new[] { typeId }, types.Keys);
                Assert.Equal("Site", types[typeId].GetProperty("Name"));
                Assert.Equal(new[] { instanceId }, ExternalDataTypeManager.GetInstancesOfExternalDataType(document, types[typeId]));
                Assert.Equal(new[] { instanceId }, ExternalDataTypeManager.GetExternalDataTypeInstances(document, Server).Keys);

                var edt = types[typeId];
                edt.SetProperty("PathType", "Relative");
                ExternalDataTypeManager.UpdateExternalDataTypeForLink(document, typeId, edt);
                var saved = session.Save();
                // The saved model holds the link type's data, so it reads back the same.
                var reopened = session.Open(saved).Document;
                Assert.Equal("Relative", ExternalDataTypeManager.GetExternalDataType(reopened, instanceId).GetProperty("PathType"));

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
                Assert.Null(ExternalDataTypeManager.GetExternalDataType(document, new ElementId(3)));
                Assert.Throws<Autodesk.Revit.Exceptions.ArgumentException>(() => ExternalDataTypeManager.UnloadLink(document, new ElementId(3)));
            }
        }

        [Fact]
        public void PropertiesHandedOutAreCopies()
        {
            var data = Data("Site");
            data.GetPropertiesInformation()["Name"] = "Changed";
            Assert.Equal("Site", data.GetProperty("Name"));
            Assert.Equal(string.Empty, data.GetProperty("Missing"));
        }

        [Fact]
        public void RegisteredCommandsKeepTheStateTheyWereRegisteredWith()
        {
            var main = new Guid("43D36E69-E40A-4DE8-A9D3-A5FE7B050DAD");
            var second = Guid.NewGuid();
            var command = new ExternalDataManagerCommand(new ExternalDataManagerCommandId(main)) { Executable = false, Name = "Place" };
            ExternalDataManagerCommand.RegisterCommand(command);
            // The same object registered again under another id, as the data providers do.
            command.Id = new ExternalDataManagerCommandId(second);
            command.Name = "Origin to origin";
            command.Executable = true;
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
            var add = ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Add;
            Assert.Equal(new Guid("ee9720eb-6bd9-4829-82f1-922f86329d84"), add.Guid);
            Assert.True(add == new ExternalDataManagerCommandId(add.Guid));
            Assert.True(add != ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Remove);

            var tool = new ExternalDataManagerTool(ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Reload);
            tool.SetChildCommandIds(new List<ExternalDataManagerCommandId> { ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.ReloadFrom });
            Assert.Equal(new Guid("5848fb11-7961-4edb-a749-e581f3321094"), tool.GetChildCommandIds().Single().Guid);
            Assert.Equal(42L, new ExternalDataManagerDataItem(new ExternalDataManagerDataItemId(42)).GetId().Id);
        }
    }
}

/*
 * Checks what the copy constructors of the extended element and workset records keep, and that
 * IsExtended stays out of their JSON yet comes back true on read.
 */
using System;
using Autodesk.C4R.Model.Client.DataContracts;
using Autodesk.Revit.CloudWorksharing.ModelEditingPermissions.DataContracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The model-editing-permissions contracts (part 022): extended element and workset records.</summary>
    public class ModelEditingPermissionsTests
    {
        [Fact]
        public void CopyingAnElementKeepsItsExtensionOnlyWhenItHasOne()
        {
            var episode = Guid.NewGuid();
            var extended = new ExtActiveElement { ElementId = 42, WorksetId = 3, ModelVersion = 9, CreationEpisodeGuid = episode, OriginalElementId = 40 };
            // Copying an extended element keeps its model version, creation episode and original
            // id, and the copy stays extended.
            var copy = new ExtActiveElement(extended);
            Assert.Equal(42, copy.ElementId);
            Assert.Equal(9, copy.ModelVersion);
            Assert.Equal(episode, copy.CreationEpisodeGuid);
            Assert.Equal(40, copy.OriginalElementId);
            Assert.True(copy.IsExtended);

            // Built from a plain active element, the record is not extended and gets -1 as its
            // original element id.
            var plain = new ExtActiveElement(new ActiveElement { ElementId = 42, WorksetId = 3 });
            Assert.False(plain.IsExtended);
            Assert.Equal(-1, plain.OriginalElementId);
        }

        [Fact]
        public void IsExtendedStaysOutOfTheSnapshotJson()
        {
            var workset = new ExtActiveWorkset { WorksetId = 5, WorksetGuid = Guid.NewGuid() };
            // Serialized through Newtonsoft.Json, the workset has no IsExtended property.
            var json = JObject.Parse(JsonConvert.SerializeObject(workset));
            Assert.Null(json["IsExtended"]);
            var read = JsonConvert.DeserializeObject<ExtActiveWorkset>(json.ToString());
            Assert.Equal(workset.WorksetGuid, read.WorksetGuid);
            // After the round trip with its GUID, the workset reports itself extended.
            Assert.True(read.IsExtended);
            // Copying a workset resets its GUID, even from an extended one.
            Assert.False(new ExtActiveWorkset(workset).IsExtended);
        }
    }
}

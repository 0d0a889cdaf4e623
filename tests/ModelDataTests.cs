/*
 * Checks the sorting, equality, hashing and null handling of the model-data contract types, and
 * which access token counts as a no-update token. Every test builds instances directly, with no
 * host or service involved.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.CloudWorksharing.ModelData.DataContracts;
using Xunit;

namespace Tests
{
    /// <summary>The model-data contracts (part 042): how data parts and access tokens are ordered and told apart.</summary>
    public class ModelDataTests
    {
        /// <summary>
        /// Short builder for a resource id of a given kind and number.
        /// </summary>
        private static ModelDataResourceId Id(ModelDataResourceType type, uint number) => new ModelDataResourceId(type, number);

        [Fact]
        public void ResourceIdsSortByKindThenNumberAndNullFirst()
        {
            var ids = new List<ModelDataResourceId> { Id(ModelDataResourceType.WorksetTable, 0), Id(ModelDataResourceType.ElementTable, 7), Id(ModelDataResourceType.ElementTable, 2) };
            // CompareTo orders by kind first, then by number: both element tables come before the
            // workset table, and 2 comes before 7.
            ids.Sort((a, b) => a.CompareTo(b));
            Assert.Equal(new[] { "ElementTable:2", "ElementTable:7", "WorksetTable:0" }, ids.Select(i => i.ResourceType + ":" + i.ResourceNumber));
            // Any id compares greater than null, so null sorts first.
            Assert.Equal(1, ids[0].CompareTo(null));
            // The hash is the kind's numeric value times 99 plus the number; for an element table
            // numbered 5 that is (int)ElementTable * 99 + 5.
            Assert.Equal(Id(ModelDataResourceType.ElementTable, 5).GetHashCode(), (int)ModelDataResourceType.ElementTable * 99 + 5);
        }

        [Fact]
        public void ResourceIdEqualityOperatorsHandleNulls()
        {
            ModelDataResourceId none = null;
            // The == operator takes null on either side without throwing.
            Assert.True(none == null);
            Assert.False(Id(ModelDataResourceType.Preview, 1) == null);
            Assert.True(Id(ModelDataResourceType.Preview, 1) == Id(ModelDataResourceType.Preview, 1));
            Assert.True(Id(ModelDataResourceType.Preview, 1) != Id(ModelDataResourceType.Preview, 2));
        }

        [Fact]
        public void ResourceInfoIsTheSameRevisionWhateverItsFileAndResourceIgnoresCase()
        {
            var info = new ModelDataResourceInfo { ResourceId = Id(ModelDataResourceType.GlobalData, 0), Revision = 3, ResourceFileName = "a" };
            // Equality looks at id and revision only, so a different file name still matches; a
            // higher revision is unequal and sorts after.
            Assert.Equal(info, new ModelDataResourceInfo { ResourceId = Id(ModelDataResourceType.GlobalData, 0), Revision = 3, ResourceFileName = "b" });
            Assert.NotEqual(info, new ModelDataResourceInfo { ResourceId = Id(ModelDataResourceType.GlobalData, 0), Revision = 4 });
            Assert.True(info.CompareTo(new ModelDataResourceInfo { ResourceId = Id(ModelDataResourceType.GlobalData, 0), Revision = 4 }) < 0);

            var resource = new ModelDataResource { Name = "Elements", ResourceObject = "OBJ" };
            // Name and resource object compare without regard to case, yet a different Size breaks
            // equality.
            Assert.Equal(resource, new ModelDataResource { Name = "ELEMENTS", ResourceObject = "obj" });
            Assert.NotEqual(resource, new ModelDataResource { Name = "Elements", ResourceObject = "obj", Size = 1 });
        }

        [Fact]
        public void OnlyTheReservedGuidMarksANoUpdateToken()
        {
            // Only this one fixed GUID sets IsNoUpdateToken; a random GUID, or a token left at its
            // defaults, does not.
            Assert.True(new ModelDataAccessToken { AccessGuid = new System.Guid("00000000-0000-0000-0000-000000000001") }.IsNoUpdateToken);
            Assert.False(new ModelDataAccessToken { AccessGuid = System.Guid.NewGuid() }.IsNoUpdateToken);
            Assert.False(new ModelDataAccessToken().IsNoUpdateToken);
        }
    }
}

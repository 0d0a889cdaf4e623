/*
 * Drives the section properties add-in through the test host and tests a sortable collection. In
 * the first test, the selected families are handed to the section type parameter server when the
 * structural section shape command runs, and the save then reports no changes. In the second test,
 * a collection sorts its items in place and returns whether any item moved. Each move raises
 * CollectionChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Newtonsoft.Json.Linq;
using SectionProperties;
using Xunit;

namespace Tests
{
    public class SectionPropertiesTests
    {
        /// <summary>
        /// Builds a JSON family element named "F" plus its id, with the given shape in its
        /// StructuralSectionShape parameter.
        /// </summary>
        private static JObject Family(long id, string shape) =>
            JObject.FromObject(new { id, @class = "Family", name = "F" + id, parameters = new { StructuralSectionShape = shape } });

        [Fact]
        public void EditingTheShapeOfSelectedFamiliesOpensTheShapeBrowser()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "SectionProperties"))
            {
                var model = TestHost.Model(Family(1, "Other"), Family(2, "Angle"), Family(3, "Pipe"));
                // Only families 1 and 2 are selected, so the hand-over logged below names "1, 2"
                // and leaves out family 3.
                model["selection"] = new JArray(1, 2);
                session.Open(model);
                // The active server gets the selected families and opens its browser window, which Mono can't show.
                var outcome = session.Run("STRUCTURAL_SECTION_SHAPE");
                Assert.Contains("PresentationFramework", outcome);
                session.Save();
            }
            // The output is read after the session is disposed, so every line the host logged is
            // in it.
            Assert.Contains("section shape of 1, 2 goes to SectionTypeParameterServer", output.ToString());
            Assert.Contains("no changes", output.ToString());
        }

        [Fact]
        public void SortingMovesItemsIntoOrderAndTellsWhetherAnythingMoved()
        {
            var items = new SortableObservableCollection<string>(new List<string> { "c", "a", "b" });
            var moves = 0;
            items.CollectionChanged += (sender, e) => moves++;
            // Trace: sorting "c","a","b" into a,b,c takes two moves, and each move raises one
            // CollectionChanged, so moves ends at 2.
            Assert.True(items.Sort(x => x, Comparer<string>.Default));
            Assert.Equal(new[] { "a", "b", "c" }, items);
            Assert.Equal(2, moves);
            // The items are already ascending, so nothing moves and Sort returns false.
            Assert.False(items.Sort(x => x, ListSortDirection.Ascending));
            Assert.True(items.Sort(x => x, ListSortDirection.Descending));
            Assert.Equal(new[] { "c", "b", "a" }, items);
            // A direction outside the enum's defined values gives false.
            Assert.False(items.Sort(x => x, (ListSortDirection)5));
        }
    }
}

/*
 * Checks the ResetTitleBlockPositions command on small models. Sheet builds a sheet linked to its
 * title block by id, and TitleBlock builds a pinned title block with a location, rotation and
 * mirroring. The tests cover an active sheet, a selection of sheets and title blocks, and a case
 * where neither is given. Blocks that are reset end up at the origin with no rotation or mirroring
 * and keep their pin, while other sheets' blocks stay put. With no sheet active and nothing
 * selected, the command is disabled and the model saves unchanged.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class ResetTitleBlockPositionsTests
    {
        private const string Command = "ID_RESET_SHEET_TITLE_BLOCK_POSITIONS";

        /// <summary>
        /// The sheet points to its title block through SheetTitleBlockId, which holds the block's
        /// id.
        /// </summary>
        private static JObject Sheet(long id, long titleBlock) => JObject.FromObject(new
        {
            id, @class = "ViewSheet", category = "OST_Sheets", name = "S" + id, parameters = new { SheetTitleBlockId = new { id = titleBlock } },
        });

        /// <summary>
        /// Every block is pinned, so a reset can be shown to keep the pin.
        /// </summary>
        private static JObject TitleBlock(long id, double x, double y, double rotation, bool mirrored) => JObject.FromObject(new
        {
            id, @class = "FamilyInstance", category = "OST_TitleBlocks", name = "TB" + id, pinned = true,
            points = new[] { new[] { x, y, 0.0 } }, rotation, mirrored,
        });

        /// <summary>
        /// Single throws when the id is missing, so each element read here must still be in the
        /// saved model.
        /// </summary>
        private static JToken Element(JObject model, long id) => model["elements"].Single(e => (long)e["id"] == id);

        [Fact]
        public void ResetPutsTheActiveSheetsTitleBlockBackAtTheOrigin()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "ResetTitleBlockPositions"))
            {
                // Worked: sheet 1 holds block 2 at (3, −4), turned 0.7 and mirrored; sheet 3 holds
                // block 4 at (5, 5).
                var model = TestHost.Model(Sheet(1, 2), TitleBlock(2, 3.0, -4.0, 0.7, true), Sheet(3, 4), TitleBlock(4, 5.0, 5.0, 0.3, false));
                model["activeView"] = 1;
                session.Open(model);
                Assert.Equal("executed", session.Run(Command));
                var saved = session.Save();
                var block = Element(saved, 2);
                Assert.Equal(new[] { 0.0, 0.0, 0.0 }, block["points"][0].Select(v => (double)v));
                // A saved element leaves out a zero rotation and a placement that is not mirrored.
                Assert.Null(block["rotation"]);
                Assert.Null(block["mirrored"]);
                Assert.True((bool)block["pinned"]);
                // The other sheet was neither active nor selected.
                Assert.Equal(5.0, (double)Element(saved, 4)["points"][0][0]);
            }
            Assert.Contains("binds command " + Command, output.ToString());
        }

        [Fact]
        public void SelectedSheetsAndTitleBlocksAreResetTogether()
        {
            using (var session = TestHost.Start(new StringWriter(), "ResetTitleBlockPositions"))
            {
                var model = TestHost.Model(Sheet(1, 2), TitleBlock(2, 1.0, 2.0, 0.0, false), TitleBlock(3, 0.0, 0.0, 1.2, false));
                // The selection mixes sheet 1 with title block 3, which no sheet here refers to,
                // and both get reset.
                model["selection"] = new JArray(1, 3);
                session.Open(model);
                Assert.Equal("executed", session.Run(Command));
                var saved = session.Save();
                Assert.Equal(0.0, (double)Element(saved, 2)["points"][0][0]);
                Assert.Null(Element(saved, 3)["rotation"]);
            }
        }

        [Fact]
        public void NothingToResetLeavesTheModelAsItWas()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "ResetTitleBlockPositions"))
            {
                var view = JObject.FromObject(new { id = 5, @class = "View", category = "OST_Views", name = "Level 1" });
                var model = TestHost.Model(view, TitleBlock(2, 1.0, 1.0, 0.5, true));
                // The active view is a plain view, not a sheet.
                model["activeView"] = 5;
                session.Open(model);
                // Not a sheet and nothing selected: the command is disabled.
                Assert.Equal("disabled", session.Run(Command));
                session.Save();
            }
            // The saved model matched the opened one, so the host logged no changes.
            Assert.Contains("no changes", output.ToString());
        }
    }
}

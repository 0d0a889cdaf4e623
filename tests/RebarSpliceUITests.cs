/*
 * Drives the RebarSpliceUI add-in through a test host session. Model builds one JSON model with
 * two splice types, a crank type and a selected 16 mm bar type, and every test opens it. The
 * command tests run a job by name and read the host's log from the session's writer. The other
 * tests build the dialog's row and view-model classes directly on the opened document, then check
 * formatted lengths, validation messages and what reaches the bar type.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Newtonsoft.Json.Linq;
using RebarSpliceUI.Dialog;
using Xunit;

namespace Tests
{
    public class RebarSpliceUITests
    {
        // A 16 mm bar type, two splice types (lap 40 and 30 diameters, stagger 1.3 laps) and a crank type (offset 1, length 12 diameters, bend 1:6).
        private static JObject Model()
        {
            // Lengths in the model are in feet, so the diameter is 16 mm divided by 304.8 mm per
            // foot. Rows format lengths back to millimetres, so the tension lap's 40 diameters
            // read as 640.00 mm.
            var model = TestHost.Model(
                JObject.FromObject(new { id = 40, @class = "Element", category = "OST_Splices", name = "Tension lap", parameters = new { REBAR_SPLICE_LENGTH_MULT = 40.0, REBAR_SPLICE_STAGGER_MULT = 1.3 } }),
                JObject.FromObject(new { id = 42, @class = "Element", category = "OST_Splices", name = "Compression lap", parameters = new { REBAR_SPLICE_LENGTH_MULT = 30.0 } }),
                JObject.FromObject(new { id = 41, @class = "Element", category = "OST_Cranks", name = "Crank 1:6", parameters = new { CrankRatio = 6.0, CrankOffsetMultiplier = 1.0, CrankLengthMultiplier = 12.0 } }),
                JObject.FromObject(new { id = 50, @class = "RebarBarType", name = "16M", parameters = new { BarNominalDiameter = 16 / 304.8 } }));
            // With the bar type selected, the bar-type jobs find 16M to edit, as the host's log
            // line checked below shows.
            model["selection"] = new JArray(50);
            return model;
        }

        [Theory]
        [InlineData("BAR_TYPE_SPLICE_LENGTHS", "ID_REBAR_EDIT_SPLICE_LENGTHS")]
        [InlineData("BAR_TYPE_CRANKS", "ID_REBAR_EDIT_CRANK")]
        public void TheBarTypesButtonsRunTheCommandsUpToTheirDialogs(string job, string command)
        {
            // The writer outlives the session, so its log is read only after the session has been
            // disposed.
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "RebarSpliceUI"))
            {
                session.Open(Model());
                // The dialogs are WPF windows, which Mono can't load: the job ends there, and the bar type keeps its lengths.
                Assert.Contains("PresentationFramework", session.Run(job));
                // Saving after the job stops at its dialog lets the log report that nothing in the
                // model changed.
                session.Save();
            }
            Assert.Contains("binds command " + command, output.ToString());
            Assert.Contains("host: edits bar type 16M", output.ToString());
            Assert.Contains("no changes", output.ToString());
        }

        [Fact]
        public void DrawingSpliceLinesHandsTheDocumentToTheHostsEditor()
        {
            using (var session = TestHost.Start(new StringWriter(), "RebarSpliceUI"))
            {
                var document = session.Open(Model()).Document;
                Assert.Equal("executed", session.Run("ID_SPLICE_REBAR_DRAW_LINES"));
                // Assert.Same proves the editor got the very document object that was opened.
                Assert.Same(document, RebarSpliceUtils.CurrentEditor.document);
                Assert.Equal("DrawSpliceLines", RebarSpliceUtils.CurrentEditor.editor);
            }
        }

        [Fact]
        public void AutoLengthsFollowTheMultipliersAndAStaggerFollowsItsLap()
        {
            using (var session = TestHost.Start(new StringWriter(), "RebarSpliceUI"))
            {
                var document = session.Open(Model()).Document;
                var barType = (RebarBarType)document.GetElement(new ElementId(50));
                // Worked: the lap is 40 × 16 mm = 640 mm and the stagger is 1.3 × 640 = 832 mm.
                // Once the lap is typed by hand as 700, the stagger, still automatic, becomes 1.3
                // × 700 = 910 mm.
                var row = new SpliceTypeData(new ElementId(40), barType);
                Assert.Equal("640.00 mm", row.LapLength);
                Assert.Equal("832.00 mm", row.StaggerLength);
                row.LapIsAutoCalculation = false;
                row.LapLength = "700";
                Assert.Equal("910.00 mm", row.StaggerLength);
                row.LapLength = "-5";
                // A bad entry is reported through the row's indexer under the property's name, not
                // by an exception.
                Assert.Equal("Length must be greater or equal to zero", row["LapLength"]);
                row.StaggerIsAutoCalculation = false;
                row.StaggerLength = "long";
                Assert.Contains("not a valid value", row["StaggerLength"]);
            }
        }

        [Fact]
        public void TheSpliceTypesOfTheModelAreListedByName()
        {
            using (var session = TestHost.Start(new StringWriter(), "RebarSpliceUI"))
            {
                var document = session.Open(Model()).Document;
                var viewModel = new SpliceTypesViewModel(document, (RebarBarType)document.GetElement(new ElementId(50)));
                // The crank type is no splice type. (Mono's dependency objects don't report property changes, so the search filter is not run here.)
                Assert.Equal(new[] { "Compression lap", "Tension lap" }, viewModel.FilteredSpliceTypeData.Select(r => r.SpliceTypeName));
            }
        }

        [Fact]
        public void ACrankEditWritesTheBarTypeOnlyWhenTheCrankStillFits()
        {
            using (var session = TestHost.Start(new StringWriter(), "RebarSpliceUI"))
            {
                var document = session.Open(Model()).Document;
                var barType = (RebarBarType)document.GetElement(new ElementId(50));
                // Setting a row property writes the bar type at once, so the edits run inside a
                // transaction that is rolled back at the end.
                using (var transaction = new Transaction(document, "Crank"))
                {
                    transaction.Start();
                    var row = new CrankTypeData(new ElementId(41), barType) { IsAutoCalculation = false };
                    row.CrankRatio = "4";
                    Assert.Equal(4.0, barType.GetCrankRatio(new ElementId(41)), 9);
                    // The straight part is what the bend leaves of the crank's 192 mm: 192 - 4 x 16.
                    Assert.Equal("128.00 mm", row.StraightLength);
                    // Worked: with ratio 20 the bend would take 20 × 16 = 320 mm of the 192 mm
                    // crank, leaving −128 mm. The bar type therefore keeps ratio 4, and the row
                    // reports an error under CrankRatio.
                    row.CrankRatio = "20";
                    Assert.Equal(4.0, barType.GetCrankRatio(new ElementId(41)), 9);
                    Assert.NotNull(row["CrankRatio"]);
                    transaction.RollBack();
                }
                // After the rollback the crank is automatic again: neither the accepted ratio nor
                // the switch to manual was kept.
                Assert.True(barType.GetAutoCalculatedCrank(new ElementId(41)));
            }
        }
    }
}

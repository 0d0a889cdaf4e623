/*
 * Runs the energy-analysis add-in's commands against a JSON building model in a test host session,
 * then checks the report file, the captured console warnings and the saved model. Each test object
 * gets its own temporary folder: the constructor makes it the working directory and redirects the
 * console into m_warnings, and Dispose undoes both before deleting the folder. CheckEam opens a
 * model, runs the energy model check, requires the outcome "executed" and then reads the
 * diagnostic report that the check wrote into that folder. Office parses the example model anew on
 * each call, so a test can edit its copy through Element without touching other tests.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using EnergyAnalysis.PropertyTests;
using Newtonsoft.Json.Linq;
using PropertyTesting;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test method and calls Dispose after it, so every test
    /// gets a fresh folder and a fresh console capture.
    /// </summary>
    public class EnergyAnalysisTests : IDisposable
    {
        /// <summary>
        /// The Guid keeps folder names unique across runs, and the folder is created while the
        /// field initialises, before the constructor body makes it current.
        /// </summary>
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "energy-" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// The working directory and the console writer are process-wide, so both are saved here
        /// for Dispose to put back; otherwise later tests would inherit them.
        /// </summary>
        private readonly string m_startFolder = Directory.GetCurrentDirectory();
        private readonly TextWriter m_console = Console.Out;
        /// <summary>
        /// Collects everything written to the console during the test; tests assert on it, and
        /// CheckEam appends it to its failure message.
        /// </summary>
        private readonly StringWriter m_warnings = new StringWriter();

        public EnergyAnalysisTests()
        {
            // The energy model check writes its exports and report into the working folder, and posts its warnings to the console.
            Directory.SetCurrentDirectory(m_folder);
            Console.SetOut(m_warnings);
        }

        public void Dispose()
        {
            // The working directory is moved off m_folder before the recursive delete removes that
            // folder and everything the check wrote into it.
            Console.SetOut(m_console);
            Directory.SetCurrentDirectory(m_startFolder);
            Directory.Delete(m_folder, true);
        }

        /// <summary>The example office: one space in a box of four walls, a roof and a slab, a window in the south wall, its energy model.</summary>
        private static JObject Office() =>
            JObject.Parse(File.ReadAllText(Path.Combine(Host.HostSession.AddInsFolder, "..", "examples", "energy.json")));

        /// <summary>
        /// Single throws if no element, or more than one, has the id, so a test that edits a wrong
        /// id fails instead of changing nothing.
        /// </summary>
        private static JToken Element(JObject model, long id) => model["elements"].Single(e => (long)e["id"] == id);

        /// <summary>
        /// The report has a fixed name in the test folder; if the check wrote none,
        /// File.ReadAllText throws FileNotFoundException.
        /// </summary>
        private string Report() => File.ReadAllText(Path.Combine(m_folder, "gbxml-property-diagnostic.txt"));

        private string CheckEam(JObject model)
        {
            // The session's own output is thrown away; only the console capture in m_warnings is
            // kept for the assertions.
            using (var session = TestHost.Start(new StringWriter(), "EnergyAnalysis"))
            {
                session.Open(model);
                var outcome = session.Run("ID_CHECK_EAM");
                // On failure the message shows the command's outcome string followed by everything
                // captured from the console.
                Assert.True(outcome == "executed", outcome + m_warnings);
            }
            // The report is read only after the session is disposed.
            return Report();
        }

        [Fact]
        public void CheckEamReportsOnlyKnownIssuesOfASoundModel()
        {
            var report = CheckEam(Office());
            Assert.StartsWith("issues in /projects/Office.rvt", report);
            // Both gbXML exports validate against both schemas and match the energy model: only the known issues stand.
            Assert.DoesNotContain("regression", report);
            Assert.Contains("issue: every space should have an HVACLOAD (REVIT-226782)", report);
            // Any console warning fails the test; a regression would post a debug warning, as the
            // regression test shows.
            Assert.Equal(string.Empty, m_warnings.ToString());
            Assert.True(File.Exists(Path.Combine(m_folder, "property-generated-atf-gbxml.xml")));
        }

        [Fact]
        public void CheckEamMatchesASpaceWhoseNameHoldsAnApostrophe()
        {
            var model = Office();
            // Element 20 is edited here as the space: an apostrophe in its name must not stop the
            // check from finding that space in the export.
            Element(model, 20)["parameters"]["ComposedName"] = "1 Bob's Office";
            var report = CheckEam(model);
            Assert.DoesNotContain("regression", report);
            Assert.DoesNotContain("space not in gbxml", report);
        }

        [Fact]
        public void CheckEamReadsTheExportedNumbersUnderACommaDecimalCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes and reads decimals with a comma, so any culture-dependent parsing of
            // the exported numbers would misread them.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            string report;
            try
            {
                report = CheckEam(Office());
            }
            finally
            {
                // The culture is restored in finally, so a failing check doesn't leave this thread
                // in de-DE for later tests.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            // gbXML writes a dot decimal: read as such, the sound model's values still match.
            Assert.DoesNotContain("mismatch", report);
        }

        [Fact]
        public void CheckEamWarnsOfTheFirstRegressionAndReportsEachWithItsSurfaces()
        {
            var model = Office();
            // The slab tilts past half a turn, and the window is wound against its wall.
            Element(model, 46)["parameters"]["Tilt"] = 4.0;
            // The four points all have y = 0; their order sets which way the window's normal
            // faces.
            Element(model, 50)["parameters"]["Polyloops"] = "3 0 3, 3 0 7, 7 0 7, 7 0 3";
            var report = CheckEam(model);
            // Carriage returns are stripped so the two-line expectation holds under either newline
            // style; the second line names the failing slab, element 46.
            Assert.Contains("regression: Tilt in range\n   B-6-U-F-6 SlabOnGrade(Floor), , 46, Generic Construction", report.Replace("\r", ""));
            Assert.Contains("regression: Every opening should have the same normal orientation", report);
            // The opening regression appears once for each of the two exports, the plain one and
            // the ATF one.
            Assert.Contains("ATF regression: Every opening should have the same normal orientation", report);
            // Per the test's name, only the first regression is posted to the console.
            Assert.Contains("[debug warning] regression: Tilt in range, for details see", m_warnings.ToString());
        }

        [Fact]
        public void CheckEamValidatesTheExportAgainstTheStrictSchema()
        {
            var model = Office();
            // A shading surface is no surface type of the gbXML standard.
            Element(model, 45)["parameters"]["Type"] = "ShadingSurface";
            var report = CheckEam(model);
            Assert.Contains("regression: Should validate against our understanding of the gbxml schema", report);
            // The standard's own schema leaves the surface type open.
            Assert.DoesNotContain("latest gbxml scheme", report);
        }

        [Fact]
        public void CheckEamWithoutOneEnergyModelOnlyWarns()
        {
            var model = Office();
            ((JArray)model["elements"]).Remove(Element(model, 60));
            using (var session = TestHost.Start(new StringWriter(), "EnergyAnalysis"))
            {
                session.Open(model);
                // The command still reports "executed": the missing energy model only produces a
                // warning, and no report file is written.
                Assert.Equal("executed", session.Run("ID_CHECK_EAM"));
            }
            Assert.Contains("could not find eam", m_warnings.ToString());
            Assert.False(File.Exists(Path.Combine(m_folder, "gbxml-property-diagnostic.txt")));
        }

        [Fact]
        public void RunSystemsAnalysisCreatesTheMissingEnergyModelThenOpensItsDialog()
        {
            var model = Office();
            ((JArray)model["elements"]).Remove(Element(model, 60));
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "EnergyAnalysis"))
            {
                session.Open(model);
                // The dialog is a WPF window, which Mono can't load: the job ends there.
                Assert.Contains("PresentationFramework", session.Run("ID_RUN_SYSTEMS_ANALYSIS"));
                // Single fails unless exactly one energy model exists in the saved model after the
                // command.
                var created = session.Save()["elements"].Single(e => (string)e["class"] == nameof(EnergyAnalysisDetailModel));
                Assert.Equal("SpacesAndZones", (string)created["parameters"]["EnergyModelType"]);
            }
            // The host's output logs each command it binds.
            Assert.Contains("binds command ID_RUN_SYSTEMS_ANALYSIS", output.ToString());
            // The host asked first: its prompt's command link goes on to create the model.
            Assert.Contains("[TaskDialog] Additional Setup Required", m_warnings.ToString());
        }

        [Fact]
        public void OperatingSchedulesOpenItsDialogOutsideFamilies()
        {
            using (var session = TestHost.Start(new StringWriter(), "EnergyAnalysis"))
            {
                session.Open(Office());
                Assert.Contains("PresentationFramework", session.Run("ID_OPERATING_SCHEDULES"));
                // Each of these commands also gets as far as loading its WPF dialog.
                Assert.Contains("PresentationFramework", session.Run("ID_OPERATING_SCHEDULES_JOURNAL_IGNORED"));
                Assert.Contains("PresentationFramework", session.Run("ID_SHRINKER_EAM"));
            }
            var family = Office();
            // Marked as a family document, the same model has the command disabled.
            family["familyDocument"] = true;
            using (var session = TestHost.Start(new StringWriter(), "EnergyAnalysis"))
            {
                session.Open(family);
                Assert.Equal("disabled", session.Run("ID_OPERATING_SCHEDULES"));
            }
        }

        [Fact]
        public void ShrinkerKeepsOnlyDeletionsAfterWhichThePropertyStillFails()
        {
            var model = Office();
            // Thirteen chairs: four attempts can't eat them all, which would leave the shrinker nothing to pick.
            foreach (var id in Enumerable.Range(70, 13))
            {
                ((JArray)model["elements"]).Add(JObject.FromObject(new { id, @class = "Element", category = "OST_Furniture", name = "Chair " + id }));
            }
            using (var session = TestHost.Start(new StringWriter(), "EnergyAnalysis"))
            {
                var document = session.Open(model).Document;
                // The property fails as long as chair 70 stands.
                var property = new EAMProperty { Why = "chair 70 is gone", Check = (doc, eam) => doc.GetElement(new ElementId(70)) == null ? new string[0] : new[] { "chair 70" } };
                // The log writer is handed to the shrinker and disposed after Shrink returns, so
                // its trace is flushed to shrinker.txt in the test folder.
                using (var log = File.AppendText("shrinker.txt"))
                {
                    // Shrink(4) makes the four attempts the chair comment counts on.
                    new Shrinker { RevitDoc = document, Prop = property, DebugOutput = log }.Shrink(4);
                }
                // Deleting chair 70 would make the property hold, so that deletion must never be
                // kept.
                Assert.NotNull(document.GetElement(new ElementId(70)));
                // Each check's set-up (a new energy model) was rolled back with it.
                Assert.Single(new FilteredElementCollector(document).OfClass(typeof(EnergyAnalysisDetailModel)));
                var saved = Path.Combine(m_folder, "Office-min.rvt");
                // The saved reduced model is checked only if one of chairs 71 to 82 is gone, that
                // is, only when the shrinker kept a deletion.
                if (Enumerable.Range(71, 12).Any(id => document.GetElement(new ElementId(id)) == null))
                {
                    Assert.Contains("\"Chair 70\"", File.ReadAllText(saved));
                }
                // The trace in shrinker.txt has to record at least one check.
                Assert.Contains("CHECK", File.ReadAllText("shrinker.txt"));
            }
        }

        [Fact]
        public void SystemsAnalysisResultsDifferOnlyBeyondTheFloatTolerance()
        {
            // The eui values differ by 11.9 and are not reported, while c differs by 8.0 and is
            // reported as significant; key d, which only the right side has, produces no entry.
            var left = JObject.Parse("{ \"a\": { \"eui\": 10.0, \"name\": \"x\" }, \"b\": [1, 2], \"c\": 1.5 }");
            var right = JObject.Parse("{ \"a\": { \"eui\": 21.9, \"name\": \"y\" }, \"b\": [1, 3], \"c\": 9.5, \"d\": 1 }");
            // Name and array differences come out as "other diff" with both values shown, arrays
            // as indented JSON.
            Assert.Equal(new[] { "other diff at .a.name, x !~ y", "other diff at .b, [\n  1,\n  2\n] !~ [\n  1,\n  3\n]", "signifigant diff at .c, 1.5 !~ 9.5" },
                SystemAnalysisProps.RecusiveCheck(left, right).Select(d => d.Replace("\r", "")));
            // A gap of 4e-10 counts as a duplicate point, while a gap of 1e-9 in the next
            // assertion does not.
            Assert.True(EamProps.Duplicates(new[] { new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(1.0000000004, 0, 0) }));
            Assert.False(EamProps.Duplicates(new[] { new XYZ(0, 0, 0), new XYZ(1.000000001, 0, 0), new XYZ(1, 0, 0) }));
        }
    }
}

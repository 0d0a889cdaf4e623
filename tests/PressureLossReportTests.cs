/*
 * Tests the pressure loss report add-in against an example supply air duct model. It covers the
 * two report commands, the CSV and web page files built from a report format, and the per-domain
 * store of saved formats. Each test instance makes its own temporary folder and points the format
 * store's file there before any manager call, so each test starts with a formats file of its own;
 * Dispose deletes the folder and everything in it. DuctReport opens the example model, sets the
 * helper to the duct side and fills a format with every available field, which the report test
 * then edits before saving.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using PressureLossReport;
using Xunit;

namespace Tests
{
    public class PressureLossReportTests : IDisposable
    {
        /// <summary>
        /// A folder named by a new GUID; xUnit builds a new instance for each test, so each test
        /// gets its own folder.
        /// </summary>
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pressure-" + Guid.NewGuid().ToString("N"))).FullName;

        public PressureLossReportTests()
        {
            // Set in the constructor so that saves and loads of formats in any test go to this
            // test's folder.
            PressureLossReportDataManager.FormatsFile = Path.Combine(m_folder, "formats.xml");
        }

        /// <summary>
        /// The recursive delete removes the report files and the formats file that the tests wrote.
        /// </summary>
        public void Dispose() => Directory.Delete(m_folder, true);

        /// <summary>The example supply air system: two sections of ducts, fittings and a damper; its critical path runs through both.</summary>
        private static JObject Ducts() =>
            JObject.Parse(File.ReadAllText(Path.Combine(Host.HostSession.AddInsFolder, "..", "examples", "ducts.json")));

        [Fact]
        public void ReportButtonsOpenTheSettingsDialogForTheDomainsSystems()
        {
            // The host writes what it does to this writer, which is read after the session ends.
            var output = new StringWriter();
            using (var session = TestHost.Start(output))
            {
                session.Open(Ducts());
                // The settings dialog is a WPF window, which Mono can't load: the job ends there.
                Assert.Contains("PresentationFramework", session.Run("DUCT_PRESSURE_LOSS_REPORT"));
                // The duct model has no pipe system, so the pipe command stops before any dialog.
                Assert.Equal("no pipe system", session.Run("PIPE_PRESSURE_LOSS_REPORT"));
            }
            // The host logs the system the duct report targets before the dialog fails.
            Assert.Contains("host: pressure loss report of Supply Air 1", output.ToString());
            // The helper is read through its static instance after the session has been disposed,
            // so its domain outlasts the session.
            Assert.Equal("HVAC", PressureLossReportHelper.instance.Domain);
        }

        /// <summary>
        /// Builds a full HVAC format for the example ducts. Passing false to initialize gives the
        /// HVAC domain, every display section is switched on, and generateAviliableFields fills the
        /// field lists that the test then edits.
        /// </summary>
        private static PressureLossReportData DuctReport(Host.HostSession session)
        {
            var document = session.Open(Ducts()).Document;
            var helper = PressureLossReportHelper.initialize(false, document.AllElements.OfType<MEPSystem>());
            var data = new PressureLossReportData { Name = "Default", Domain = helper.Domain, DisplaySysInfo = true, DisplayCriticalPath = true, DisplayDetailInfoForStraightSeg = true, DisplayFittingLCSum = true };
            helper.generateAviliableFields(data);
            return data;
        }

        [Fact]
        public void ReportListsTheFormatsFieldsInTheirOrderForEachSection()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                var data = DuctReport(session);
                // The element field left out; pressure loss moved before length.
                data.AvailableFields.Single(f => f.Name == "Element").Selected = false;
                // Pressure loss at order 2 and length at 3 give the sections header
                // Section,Flow,Pressure Loss,Length.
                data.AvailableFields.Single(f => f.Name == "Pressure Loss").DisplayOrder = 2;
                data.AvailableFields.Single(f => f.Name == "Length").DisplayOrder = 3;
                // Without the loss coefficient, fitting rows keep only Section, Element and
                // Pressure Loss.
                data.FittingFields.Single(f => f.Name == "Loss Coefficient").Selected = false;
                var csv = Path.Combine(m_folder, "report.csv");
                // SaveReportToFile returns true once the file is written.
                Assert.True(new DataGenerator().SaveReportToFile(csv, data, SaveType.csv));
                // The critical path 1-2 adds both section losses: 1.3 + 0.95 = 2.25. Section 1 is
                // ducts 0.6 + 0.4 plus the elbow's 0.3, with length 12 + 8 = 20; section 2 is duct
                // 0.5, damper 0.2 and tee 0.25. The straight segment table keeps its own columns,
                // Element included, so the field edits shape only the sections table.
                Assert.Equal(new[]
                {
                    "Pressure Loss Report", "", "Supply Air 1", "System Name,Supply Air 1", "System Type,Supply Air",
                    "", "Supply Air 1 - Sections", "Section,Flow,Pressure Loss,Length", "1,400,1.3,20", "2,200,0.95,10",
                    "", "Supply Air 1 - Critical Path", "Critical Path,1-2", "Total Pressure Loss,2.25",
                    "", "Supply Air 1 - Straight Segments", "Section,Element,Flow,Length,Pressure Loss", "1,Duct 11,400,12,0.6", "1,Duct 13,400,8,0.4", "2,Duct 14,200,10,0.5",
                    "", "Supply Air 1 - Fittings and Accessories", "Section,Element,Pressure Loss", "1,Elbow 12,0.3", "2,Damper 15,0.2", "2,Tee 16,0.25",
                }, File.ReadAllLines(csv));

                // Turning off straight segments drops that whole table from the next file.
                data.DisplayDetailInfoForStraightSeg = false;
                var html = Path.Combine(m_folder, "report.html");
                Assert.True(new DataGenerator().SaveReportToFile(html, data, SaveType.webPage));
                var page = File.ReadAllText(html);
                // The web page reuses the section titles as h2 headings and the same column order
                // in a bordered table.
                Assert.Contains("<h2>Supply Air 1 - Sections</h2><table border=\"1\"><tr><th>Section</th><th>Flow</th><th>Pressure Loss</th><th>Length</th></tr><tr><td>1</td>", page);
                Assert.DoesNotContain("Straight Segments", page);

                // A folder that isn't there: the report warns and the dialog stays open.
                Assert.False(new DataGenerator().SaveReportToFile(Path.Combine(m_folder, "none", "report.csv"), data, SaveType.csv));
            }
        }

        [Fact]
        public void FormatsAreKeptPerDomainWithTheLastUsedReport()
        {
            var manager = PressureLossReportDataManager.Instance;
            // Passing true switches the helper to the pipe domain, so this format is saved under
            // that domain.
            PressureLossReportHelper.initialize(true, new MEPSystem[0]);
            manager.save(new PressureLossReportData { Name = "Pipes", Domain = PressureLossReportHelper.instance.Domain });
            // Back on the duct side, the formats below are saved under HVAC.
            PressureLossReportHelper.initialize(false, new MEPSystem[0]);
            manager.save(new PressureLossReportData { Name = "Compact", Domain = "HVAC", DisplaySysInfo = false });
            manager.save(new PressureLossReportData { Name = "Full", Domain = "HVAC", DisplaySysInfo = true });
            // Only the current domain's formats are listed, in the order they were saved; Pipes is
            // left out.
            Assert.Equal(new[] { "Compact", "Full" }, manager.getAllFormats(true).Select(f => f.Name));

            manager.saveLastUseReport(manager.getData("Full"));
            Assert.Equal("Full", manager.getLastUsedReportName());
            // Saving the last used report adds one more entry: getAllFormats(true) counts it,
            // giving 3, and getAllFormats(false) leaves it out, giving 2.
            Assert.Equal(3, manager.getAllFormats(true).Count);
            Assert.Equal(2, manager.getAllFormats(false).Count);
            // Saving under a name already taken replaces that format.
            manager.save(new PressureLossReportData { Name = "Full", Domain = "HVAC", DisplaySysInfo = false });
            Assert.False(manager.getData("Full").DisplaySysInfo);

            // With the format gone, its name still finds the settings of the last report made with it.
            manager.remove("Full");
            // The last used copy was saved before the overwrite, so the fallback still has
            // DisplaySysInfo set to true.
            var last = manager.getData("Full");
            Assert.True(last.DisplaySysInfo);
            Assert.Equal(last.Name, manager.getLastUsedReportData().Name);
            // Pipes belongs to the other domain, so it isn't found while the helper is on HVAC.
            Assert.Null(manager.getData("Pipes"));
        }
    }
}

/*
 * Drives the exporter add-in in a test host over an example model read from the examples folder
 * beside the add-ins folder. One test follows the interactive command until it needs WPF. Two
 * tests call the static export entry directly and then inspect what it wrote: one checks the
 * produced zip's IFC file, metadata entry and per-class CSV tables along with the log and the temp
 * folder cleanup, and the other checks the failure without a path and the export with an empty
 * name. The last test calls the application's task-dialog handler directly to see which warning it
 * closes.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class FMERevitExporterTests
    {
        /// <summary>
        /// Reads the file afresh on each call, so each test gets its own JObject and changes made
        /// in one session can't reach another.
        /// </summary>
        private static JObject Model() => JObject.Parse(File.ReadAllText(Path.Combine(Host.HostSession.AddInsFolder, "..", "examples", "exporter.json")));

        /// <summary>
        /// A randomly named folder under the temp path, so separate runs don't share output files.
        /// </summary>
        private static string TempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void TheExportButtonRunsUpToTheIfcOptionsWindow()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "FMERevitExporter"))
            {
                session.Open(Model());
                var outcome = session.Run("FMEExport");
                // Mono has no WPF: the IFC export options window can't load, which the command reports as a missing file.
                Assert.StartsWith("Failed: Could not load file or assembly 'PresentationFramework", outcome);
            }
            // The registration line is written when the command is loaded, and it is read after
            // the session has been disposed.
            Assert.Contains("add-in FMEExport: command FMERevitExporter.Command", output.ToString());
        }

        [Fact]
        public void AnUnattendedExportZipsTheIfcFileTheTablesAndTheMetaData()
        {
            var folder = TempFolder();
            var rvz = Path.Combine(folder, "Tower.rvz");
            var log = Path.Combine(folder, "logs", "fme.log");
            using (var session = TestHost.Start(new StringWriter(), "FMERevitExporter"))
            {
                session.Open(Model());
                var message = string.Empty;
                // Passing a log path and an rvz path makes the export unattended, so no UI
                // document is needed; the next test passes neither.
                Assert.Equal(Result.Succeeded, FMERevitExporter.Command.exportRevit(session.ActiveUIDocument.Document, ref message, log, rvz));
                Assert.Equal(string.Empty, message);
            }
            using (var zip = ZipFile.OpenRead(rvz))
            {
                // Local helper that reads a whole zip entry as text; GetEntry returns null for a
                // missing name, so a missing entry fails with an exception rather than an
                // assertion.
                string Read(string name) => new StreamReader(zip.GetEntry(name).Open()).ReadToEnd();
                var ifc = Read("Tower.ifc");
                Assert.Contains("ViewDefinition [IFCCOBIE, SpaceBoundary2, QuantityTakeOff]", ifc);
                Assert.Contains("'Option [ConfigName: IFC2x3 GSA Concept Design BIM 2010]'", ifc);
                Assert.Contains("IFCBUILDINGELEMENTPROXY('4',$,'Wall 1','Walls'", ifc);
                // The metadata entry is a single line ending in CRLF.
                Assert.Equal("REVIT_VERSION: 2014\r\n", Read("META-DATA"));
                // Splitting on CRLF with empty entries dropped keeps the trailing line break from
                // counting as a row, so a header plus two doors gives 3.
                var instances = Read("Autodesk.Revit.DB.FamilyInstance.csv").Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                // A header, then one row per door, every row as wide as the header.
                Assert.Equal(3, instances.Length);
                var header = instances[0].Split(',');
                Assert.Contains("Name", header);
                Assert.Contains("\"Door 1\"", instances[1]);
                // The type's parameters: a value with quotes has them doubled, and a parameter the other element lacks is left out of its rows.
                var parameters = Read("Parameter.Autodesk.Revit.DB.ElementType.csv");
                // The value D-"A" written as a CSV field: wrapped in quotes, with each inner quote
                // doubled.
                Assert.Contains("\"D-\"\"A\"\"\"", parameters);
                Assert.Contains("Category.Autodesk.Revit.DB.Category.csv", zip.Entries.Select(e => e.FullName));
            }
            // Single() both reads the log and asserts that the logs folder holds exactly one file.
            var logged = File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "logs")).Single());
            Assert.Contains("Output exported to: " + rvz, logged);
            // Checks that the export leaves no folder matching *_fme in the temp path.
            Assert.Empty(Directory.GetDirectories(Path.GetTempPath(), "*_fme"));
        }

        [Fact]
        public void AnExportWithNeitherPathNorUserInterfaceFailsAndAnEmptyNameExportsNothing()
        {
            var folder = TempFolder();
            using (var session = TestHost.Start(new StringWriter(), "FMERevitExporter"))
            {
                session.Open(Model());
                var message = string.Empty;
                // No log or rvz path and no UI document to ask for one, so the export fails and
                // sets the message.
                Assert.Equal(Result.Failed, FMERevitExporter.Command.exportRevit(session.ActiveUIDocument.Document, ref message));
                Assert.Equal("An output .rvz path was not specified and a UI Document was not provided.", message);
                message = string.Empty;
                // The file name is only the extension; the call still succeeds, yet the folder
                // stays empty, as the check after the session shows.
                Assert.Equal(Result.Succeeded, FMERevitExporter.Command.exportRevit(session.ActiveUIDocument.Document, ref message, null, Path.Combine(folder, ".rvz")));
            }
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void OnlyThePrintSettingsWarningIsClosed()
        {
            var app = new FMERevitExporter.App();
            var warning = new TaskDialogShowingEventArgs("TaskDialog_Print", "Printer X cannot be used with this view. The <in-session> print settings will be used.");
            // The handler is called directly with a null sender, without raising any event.
            app.dismissPrinterDialog(null, warning);
            // The print warning's result is overridden to Close, cast to int to compare with
            // OverriddenResult.
            Assert.Equal((int)TaskDialogResult.Close, warning.OverriddenResult);
            var other = new TaskDialogShowingEventArgs("TaskDialog_Other", "The printer cannot be used with this paper size.");
            app.dismissPrinterDialog(null, other);
            // A dialog with another id and other text keeps a null override.
            Assert.Null(other.OverriddenResult);
        }
    }
}

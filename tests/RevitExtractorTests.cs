/*
 * Runs the extractor as a separate mono process on a model written here as JSON, with index.json
 * beside it, and checks the exit code, the tagged output lines and the bubble.json files under the
 * folder's output directory. Other tests call the extractor's libraries in-process:
 * DocumentStructureTask for merging messages into a bubble, ErrorMessageManager for message text,
 * MessageFactory and GeometryNodeInformation for JSON round trips, and WorkerEnvironment and
 * AimHelper for mapping strings. Each test works in its own uniquely named temp folder and deletes
 * it at the end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.ExtractorUtility;
using Host;
using Autodesk.RevitExtractor;
using Autodesk.RevitExtractor.Data;
using ExtractorToolkitInterop;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The extractor program (part 044 with its libraries 040, 036, 059) run as the program it is, on a model made
    /// here, and the rules its run rests on.
    /// </summary>
    public class RevitExtractorTests
    {
        private static string Folder()
        {
            // A GUID in the name keeps folders of concurrent tests and separate runs apart.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "extractor-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// format is the release string the extractor checks against its supported window, and
        /// savedPath replaces the recorded path, whose extension marks the file as a template or a
        /// family instead of a project. The model has one 3D view (id 1), one plan view (id 2) and
        /// one sheet (id 3), and index.json beside it turns on both 3D and 2D viewing.
        /// </summary>
        private static string Model(string folder, string format = "2024", string savedPath = null)
        {
            var model = Path.Combine(folder, "model.rvt");
            File.WriteAllText(model, new JObject
            {
                ["title"] = "Tower",
                ["format"] = format,
                ["path"] = savedPath ?? model,
                ["creationGuid"] = "5b2f6c1e-1111-4222-8333-944455556666",
                ["elements"] = new JArray
                {
                    new JObject { ["id"] = 1, ["class"] = "View3D", ["category"] = "OST_Views", ["name"] = "{3D}" },
                    new JObject { ["id"] = 2, ["class"] = "View", ["category"] = "OST_Views", ["name"] = "Level 1" },
                    new JObject { ["id"] = 3, ["class"] = "ViewSheet", ["category"] = "OST_Sheets", ["name"] = "A101" },
                },
            }.ToString());
            File.WriteAllText(Path.Combine(folder, "index.json"), new JObject { ["has3DViewing"] = true, ["has2DViewing"] = true }.ToString());
            return model;
        }

        /// <summary>Runs RevitExtractor.exe (beside the tests) as a process; its exit code's low byte and its output.</summary>
        private static (int ExitCode, string Output) Run(params string[] args)
        {
            var extractor = Path.Combine(HostSession.AddInsFolder, "RevitExtractor.exe");
            // Each argument is wrapped in quotes so paths with spaces reach the program as single
            // arguments.
            var startInfo = new ProcessStartInfo("mono", string.Join(" ", new[] { extractor }.Concat(args).Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(startInfo))
            {
                // Reading all the output before waiting keeps a full output pipe from blocking the
                // child process; the wait allows two minutes.
                var output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000));
                return (process.ExitCode, output);
            }
        }

        /// <summary>
        /// Keeps only the low 8 bits, the part of a code that survives as a process exit status;
        /// the runs' exit codes are compared against this.
        /// </summary>
        private static int ExitCodeOf(ErrorCodes code) => (int)code & 0xFF;

        /// <summary>The messages file beside the program's assembly (the tests run a shadow copy of it).</summary>
        private static ErrorMessageManager Messages()
        {
            // Load looks for the file beside the library's assembly, which here is a shadow copy,
            // so the file is copied there once if absent.
            var beside = Path.Combine(Path.GetDirectoryName(typeof(DocumentStructureTask).Assembly.Location), ErrorMessageManager.ErrorMessageFileName);
            if (!File.Exists(beside))
            {
                File.Copy(Path.Combine(HostSession.AddInsFolder, ErrorMessageManager.ErrorMessageFileName), beside);
            }
            return ErrorMessageManager.Load();
        }

        [Fact]
        public void ExtractionWritesTheBubbleAndEachViewsSubBubble()
        {
            var folder = Folder();
            // The arguments are the index path, then the model path.
            var (exitCode, output) = Run(Path.Combine(folder, "index.json"), Model(folder));

            Assert.Equal(0, exitCode);
            Assert.Contains("[[extractor-metrics]]:{\"rvt-VersionNumber\":\"2024\"}", output);
            Assert.Contains("[[initial-bubble-ready]]:", output);
            // One code in the list, meaning the model ran on a single process.
            Assert.Contains("[[extractor-metrics]]:{\"rvt-ClientExitCode\":\"0\"}", output);
            var bubble = JObject.Parse(File.ReadAllText(Path.Combine(folder, "output", "bubble.json")));
            Assert.Equal("success", (string)bubble["status"]);
            Assert.Equal("2024", (string)bubble["properties"]["Document Information"]["RVTVersion"]);
            Assert.Equal("5b2f6c1e-1111-4222-8333-944455556666", (string)bubble["properties"]["selfDocumentIdentity"]["documentId"]);
            // Geometry nodes come in model order: the 3D view, the plan, then the sheet.
            var views = bubble.Descendants().OfType<JObject>().Where(n => (string)n["type"] == "geometry").ToList();
            Assert.Equal(new[] { "{3D}", "Level 1", "A101" }, views.Select(v => (string)v["name"]));
            // A sheet stands in the 2D views folder itself, another 2D view in its view type's folder.
            var views2D = bubble["children"].Single(c => (string)c["name"] == "2D Views");
            Assert.Equal("A101", (string)views2D["children"].Single(c => (string)c["type"] == "geometry")["name"]);
            Assert.Equal("Level 1", (string)views2D["children"].Single(c => (string)c["name"] == "FloorPlan")["children"][0]["name"]);

            // Each view's sub-bubble beside its extracted file keeps the node id of the initial bubble.
            var sub = JObject.Parse(File.ReadAllText(Path.Combine(folder, "output", "3d", "1", "bubble.json")));
            var view = sub.Descendants().OfType<JObject>().Single(n => (string)n["type"] == "geometry");
            Assert.Equal((string)views[0]["guid"], (string)view["guid"]);
            Assert.Equal("success", (string)view["status"]);
            Assert.Equal("output/3d/1/model.json", (string)view["children"][0]["urn"]);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ALargeModelIsExtractedByEveryProcessOnACopyOfItsFolder()
        {
            var folder = Folder();
            var model = Model(folder);
            // Past the configured floor (10 MB) the extraction runs on as many processes as the configuration allows.
            var large = JObject.Parse(File.ReadAllText(model));
            ((JArray)large["elements"]).Add(new JObject { ["id"] = 4, ["class"] = "Element", ["name"] = new string('x', 11 * 1024 * 1024) });
            File.WriteAllText(model, large.ToString());
            var (exitCode, output) = Run(Path.Combine(folder, "index.json"), model);

            Assert.Equal(0, exitCode);
            // Four comma-separated exit codes, one per extraction process.
            Assert.Contains("[[extractor-metrics]]:{\"rvt-ClientExitCode\":\"0, 0, 0, 0\"}", output);
            // The copy of the folder made for the extra processes is gone after the run.
            Assert.False(Directory.Exists(folder + "_1"));
            // The sheet (id 3) still gets its 2D sub-bubble.
            Assert.True(File.Exists(Path.Combine(folder, "output", "2d", "3", "bubble.json")));
            Directory.Delete(folder, true);
        }

        [Theory]
        [InlineData("2015", null, ErrorCodes.UnsupportedVersionOlder, "older than 2019")]
        [InlineData("2030", null, ErrorCodes.UnsupportedVersionLater, "later than")]
        [InlineData("2024", "/models/template.rte", ErrorCodes.UnsupportedFileType_rte, "templates (.rte)")]
        [InlineData("2024", "/models/door.rfa", ErrorCodes.UnsupportedFileType_rfa, "Families (.rfa)")]
        public void ModelsOutsideTheReleaseWindowOrNoProjectsAreRefusedInTheBubble(string format, string savedPath, ErrorCodes code, string text)
        {
            var folder = Folder();
            var (exitCode, output) = Run(Path.Combine(folder, "index.json"), Model(folder, format, savedPath));

            // The bubble records the refusal while no extraction process ran, so no client exit
            // codes are reported.
            Assert.Equal(ExitCodeOf(code), exitCode);
            Assert.DoesNotContain("rvt-ClientExitCode", output);
            var bubble = JObject.Parse(File.ReadAllText(Path.Combine(folder, "output", "bubble.json")));
            Assert.Equal("failed", (string)bubble["status"]);
            var message = bubble["messages"].Single();
            Assert.Equal("fatalerror", (string)message["type"]);
            Assert.Equal(code.ToString(), (string)message["code"]);
            Assert.Contains(text, (string)message["message"]);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void MissingModelIndexOrArgumentsEndTheRunWithTheirCodes()
        {
            var folder = Folder();
            // A missing model file ends the run with its own code even though the index path is
            // also absent.
            Assert.Equal(ExitCodeOf(ErrorCodes.MissingSeedRVTFileError), Run(Path.Combine(folder, "index.json"), Path.Combine(folder, "none.rvt")).ExitCode);
            var model = Model(folder);
            File.Delete(Path.Combine(folder, "index.json"));
            Assert.Equal(ExitCodeOf(ErrorCodes.InvalidArgument), Run(Path.Combine(folder, "index.json"), model).ExitCode);
            // With only one argument, the usage text is printed.
            var (exitCode, output) = Run(model);
            Assert.Equal(ExitCodeOf(ErrorCodes.InvalidArgument), exitCode);
            Assert.Contains("Wrong arguments: Invalid Arguments - Usage: RevitExtractor.exe", output);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ARunWhileAnotherInstanceRunsEndsWithoutExtracting()
        {
            var folder = Folder();
            // A process of the extractor's name stands for the instance already running.
            var other = Path.Combine(folder, "RevitExtractor");
            // A copy of sleep named like the extractor gives a running process with the
            // extractor's name for the 60 seconds it sleeps.
            File.Copy("/bin/sleep", other);
            using (var running = Process.Start(new ProcessStartInfo(other, "60") { UseShellExecute = false }))
            {
                var exitCode = Run(Path.Combine(folder, "index.json"), Model(folder)).ExitCode;
                // Killed only after the run returns, so it was alive for the whole run.
                running.Kill();
                running.WaitForExit();
                Assert.Equal(ExitCodeOf(ErrorCodes.ResourceNotAvailable), exitCode);
                Assert.False(Directory.Exists(Path.Combine(folder, "output")));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ATempRootThatCannotBeMadeLeavesTheTemporaryFolderAlone()
        {
            var folder = Folder();
            var model = Model(folder);
            var temp = Directory.CreateDirectory(Path.Combine(folder, "temp")).FullName;
            // A file where the extractor's temp root would go, so the temp root can't be made.
            File.WriteAllText(Path.Combine(temp, "RevitExtractor"), "");
            File.WriteAllText(Path.Combine(temp, "notes.txt"), "kept");
            var before = Environment.GetEnvironmentVariable("TMPDIR");
            try
            {
                // The child process inherits TMPDIR, and GetTempPath reads it on Unix; it is
                // restored in finally because the environment is process-wide.
                Environment.SetEnvironmentVariable("TMPDIR", temp);
                Run(Path.Combine(folder, "index.json"), model);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TMPDIR", before);
            }
            // notes.txt surviving shows the failed setup did not clear the temp folder.
            Assert.True(File.Exists(Path.Combine(temp, "notes.txt")));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ImplicitGeometryMessagesAreMergedIntoOneAndAFailedRunMarksTheRoot()
        {
            var folder = Folder();
            var task = new DocumentStructureTask(Model(folder), folder, Messages());
            task.AddMessage(new GeometryNodeMessage(GeometryNodeMessageType.Warning, ErrorCodes.E_IMPLICIT_GEOM_SKIP, "Wall 2"));
            task.AddMessage(new GeometryNodeMessage(GeometryNodeMessageType.Warning, ErrorCodes.E_IMPLICIT_GEOM_SKIP, "Roof 1"));
            task.AddMessage(new GeometryNodeMessage(GeometryNodeMessageType.Error, ErrorCodes.View3DExportError, "{3D}"));
            // With false, the root status becomes failed.
            task.SaveBubble(false);

            var bubble = JObject.Parse(File.ReadAllText(task.SkeletonBubblePath));
            Assert.Equal("failed", (string)bubble["status"]);
            // The two implicit-geometry warnings become one message with the names sorted (Roof 1
            // before Wall 2, though Wall 2 was added first), while the export error keeps its own
            // message.
            Assert.Equal(new[] { "Implicit geometry was skipped: Roof 1, Wall 2", "The 3D view {3D} could not be exported." },
                bubble["messages"].Select(m => (string)m["message"]));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void MessagesOfAnotherCodeAreAllKept()
        {
            var folder = Folder();
            var task = new DocumentStructureTask(Model(folder), folder, Messages());
            task.AddMessage(new GeometryNodeMessage(GeometryNodeMessageType.Error, ErrorCodes.View3DExportError, "{3D}"));
            task.AddMessage(new GeometryNodeMessage(GeometryNodeMessageType.Error, ErrorCodes.View3DExportError, "North"));
            task.SaveBubble(false);

            var bubble = JObject.Parse(File.ReadAllText(task.SkeletonBubblePath));
            // Two messages of the same non-implicit code stay separate, in the order they were
            // added.
            Assert.Equal(new[] { "The 3D view {3D} could not be exported.", "The 3D view North could not be exported." },
                bubble["messages"].Select(m => (string)m["message"]));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void MessageTextsAreReadByCodeFromTheMessagesFile()
        {
            var messages = Messages();
            Assert.Equal("en", messages.locale);
            Assert.StartsWith("Families (.rfa)", messages.getMessage(nameof(ErrorCodes.UnsupportedFileType_rfa)));
            Assert.Equal("Revit internal error thrown with message - {0}", messages.getMessage(nameof(ErrorCodes.RevitInternalError)));
            // An unknown code gives an empty string rather than throwing.
            Assert.Equal(string.Empty, messages.getMessage("NoSuchCode"));
        }

        [Fact]
        public void MessagesTravelUnderTheirOwnClassName()
        {
            // The exception was never thrown, so it has no stack trace, and its hash code comes
            // out as -1.
            var error = MessageFactory.ErrorWithStackTraceHashCode(new InvalidOperationException("boom"), ErrorCodes.Timeout);
            var json = MessageFactory.ToJson(error);
            // The JSON wraps the message under its class name, and FromJson returns null for an
            // unknown name.
            Assert.StartsWith("{\"StackTraceHashCodeStatusReportMsg\":", json);
            var back = Assert.IsType<StackTraceHashCodeStatusReportMsg>(MessageFactory.FromJson(json));
            Assert.Equal(ErrorCodes.Timeout, back.ErrorCode);
            Assert.Equal(-1, back.StackTraceHashCode);
            Assert.Null(MessageFactory.FromJson("{\"Unknown\":{}}"));

            var view = new View2DInformation { ViewName = "Level 1", ViewType = ExtractorToolkitInterop.ViewType.FloorPlan };
            var copy = Assert.IsType<View2DInformation>(GeometryNodeInformation.JSONParse(GeometryNodeInformation.JSONStringify(view)));
            Assert.Equal("Level 1", copy.ViewName);
            // For geometry node information, an unknown name throws instead of returning null.
            Assert.Throws<InvalidOperationException>(() => GeometryNodeInformation.JSONParse("{\"AECDMBubbleNodeInfo\":{}}"));
        }

        [Fact]
        public void WorkerEnvironmentFoldsRegionsOntoCredentialEnvironments()
        {
            var before = Environment.GetEnvironmentVariable("WORKER.ENV");
            try
            {
                // Surrounding spaces are ignored and the value maps to Prod; an unrecognized value
                // such as "moon" falls back to Stg.
                Environment.SetEnvironmentVariable("WORKER.ENV", " PFRUE2 ");
                Assert.Equal(EnvironmentCode.Prod, WorkerEnvironment.CurrentEnvironmentCode);
                Environment.SetEnvironmentVariable("WORKER.ENV", "moon");
                Assert.Equal(EnvironmentCode.Stg, WorkerEnvironment.CurrentEnvironmentCode);
            }
            finally
            {
                Environment.SetEnvironmentVariable("WORKER.ENV", before);
            }
        }

        [Fact]
        public void BuiltInParameterSchemaIdsGetTheirOverrideVersion()
        {
            // Only a matching built-in parameter id gets a new version, and each id gets its own:
            // 3.0.0 for the first, 2.0.0 for the second. An id in another namespace is returned
            // unchanged.
            Assert.Equal("autodesk.revit.parameter:materialIdParam-3.0.0", AimHelper.OverrideReferenceParameterSchemaId("autodesk.revit.parameter:materialIdParam-1.0.0"));
            Assert.Equal("autodesk.revit.parameter:materialIdParamX-2.0.0", AimHelper.OverrideReferenceParameterSchemaId("autodesk.revit.parameter:materialIdParamX-1.0.0"));
            Assert.Equal("other:wallHeight-1.0.0", AimHelper.OverrideReferenceParameterSchemaId("other:wallHeight-1.0.0"));
            // The collection id drops the '-' and '_' characters from the name.
            Assert.Equal("abcd", AimHelper.GetParameterCollectionId("ab-c_d"));
        }
    }
}

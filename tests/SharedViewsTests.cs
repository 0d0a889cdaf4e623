/*
 * Tests the shared views add-in through the test host, step by step. The steps are start-up,
 * entitlement, and the checks that a model is saved, not on a model server and free of server
 * links. After those come the copy of the model into a prepared folder, the extraction index, the
 * pipeline that chains these steps into a zipped collaboration file, view-type analytics and
 * language codes. Most tests open Project, a model with one 3D view and two plan views.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json.Linq;
using SharedViews;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Shared views (part 033). Mono has no WPF: OnStartup registers the panel (a WPF page) first, so the start stops there and
    /// the command, events and analytics that follow it are not registered; the page's host object, the name dialog and the
    /// notices are WPF too. The checks and steps the panel's create job runs are tested here as the controller calls them.
    /// </summary>
    public class SharedViewsTests
    {
        /// <summary>
        /// Only the start test loads the add-in by this name; the other tests start the host
        /// without it.
        /// </summary>
        private const string Manifest = "SharedViews";

        /// <summary>
        /// The path given decides whether the document counts as saved. activeView 1 is the 3D
        /// view.
        /// </summary>
        private static JObject Project(string path) => new JObject
        {
            ["title"] = "Tower",
            ["path"] = path,
            ["activeView"] = 1,
            ["elements"] = new JArray(
                JObject.FromObject(new { id = 1, @class = "View3D", category = "OST_Views", name = "{3D}" }),
                JObject.FromObject(new { id = 2, @class = "View", category = "OST_Views", name = "Level 1" }),
                JObject.FromObject(new { id = 3, @class = "View", category = "OST_Views", name = "Level 2" })),
        };

        [Fact]
        public void StartRunsUpToThePanelPage()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, Manifest))
            {
                // The start failure is written to the host's output instead of being thrown to the
                // test.
                Assert.Contains("SharedViews.Application failed to start: Could not load file or assembly 'PresentationFramework", output.ToString());
                // The version is taken before the panel is made; the command is bound after it.
                Assert.Equal(session.Application.VersionNumber, ProductionHelper.VersionNumber);
                Assert.Null(session.UIApplication.GetBinding(RevitCommandId.LookupCommandId("ID_SHARED_VIEWS")));
            }
        }

        [Fact]
        public void EntitlementNeedsASignedInUser()
        {
            // With sign-in called with false, no user is signed in, so entitlement is NotSignedIn
            // and the login check fails.
            Autodesk.Revit.AdWebServicesBase.GetInstance().SignIn(false);
            Assert.Equal(EntitlementStatus.NotSignedIn, EntitlementHelper.GetEntitlement());
            Assert.False(Utility.IsAdSSOLoginValid());
        }

        [Fact]
        public void OnlyASavedUnchangedModelCanBeShared()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output))
            {
                var document = session.Open(Project(string.Empty)).Document;
                // An empty path means the model has never been saved, so it cannot be shared.
                Assert.False(Utility.CheckFileSave(document));

                document.PathName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rvt");
                // A path with no file behind it passes the check.
                Assert.True(Utility.CheckFileSave(document));

                // A file whose version can't be read counts as upgraded: it must be saved first.
                File.WriteAllText(document.PathName, "not a model");
                try
                {
                    Assert.False(Utility.CheckFileSave(document));
                }
                finally
                {
                    File.Delete(document.PathName);
                }
            }
        }

        [Fact]
        public void ServerModelsAndTheirLinksAreRefused()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output))
            {
                var document = session.Open(Project("/tmp/Tower.rvt")).Document;
                // A local path is neither a server central file nor a model with server links.
                Assert.False(DocManager.IsRevitServerCentralFile(document));
                Assert.False(DocManager.HasLinkFileFromRevitServer(document));

                document.IsWorkshared = true;
                // Once it is workshared with a central path on a model server, the document is a
                // server central file.
                document.CentralModelPath = new ModelPath("RSN://server/Tower.rvt", serverPath: true);
                Assert.True(DocManager.IsRevitServerCentralFile(document));

                var link = new RevitLinkType(document);
                document.AddElement(link);
                // The link's external reference has a Path on a model server. That is what makes
                // the document count as having a server link.
                link.SetExternalResourceReference(new ExternalResourceReference(Guid.NewGuid(),
                    new Dictionary<string, string> { ["Path"] = "RSN://server/Site.rvt" }, string.Empty, "Site"));
                Assert.True(DocManager.HasLinkFileFromRevitServer(document));
            }
        }

        [Fact]
        public void PreparedFilesAreACopyInTheirOwnFolder()
        {
            var model = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rvt");
            File.WriteAllText(model, "model");
            var output = new StringWriter();
            using (var session = TestHost.Start(output))
            {
                var document = session.Open(Project(model)).Document;
                // Returns the new folder and the copied model inside it; the copy keeps the
                // model's file name.
                var prepared = DocManager.PrepareDataFiles(document);
                Assert.Equal(Path.Combine(prepared.Item1, Path.GetFileName(model)), prepared.Item2);
                Assert.Equal("model", File.ReadAllText(prepared.Item2));

                // Only the prepared folder is removed; the original model is untouched.
                DocManager.SafeDeleteFolder(prepared.Item1);
                Assert.False(Directory.Exists(prepared.Item1));
                Assert.True(File.Exists(model));
            }
            File.Delete(model);
        }

        [Fact]
        public async Task ExtractionListsTheViewsAndFailsWithoutTheExtractor()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // No extractor process is running before the extraction starts.
            Assert.True(ExtractorHelper.CheckNoExtractorRunning());
            // The extraction throws, yet the index.json it has already written lists the 3D ids
            // under views3d and the 2D ids under views2d, with both viewing flags true.
            await Assert.ThrowsAnyAsync<Exception>(() => ExtractorHelper.ExtractData(folder, Path.Combine(folder, "Tower.rvt"),
                new List<ElementId> { new ElementId(1) }, new List<ElementId> { new ElementId(2), new ElementId(3) }, default, null));
            var index = JObject.Parse(File.ReadAllText(Path.Combine(folder, "index.json")));
            Assert.Equal(new long[] { 1 }, index["views3d"].Values<long>());
            Assert.Equal(new long[] { 2, 3 }, index["views2d"].Values<long>());
            Assert.True(index["Has3DViewing"].Value<bool>() && index["Has2DViewing"].Value<bool>());
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CreateCopiesExtractsAndZipsTheModelForTheUpload()
        {
            var model = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rvt");
            var project = Project(model);
            // Unlike the unreadable file in the save check, this model file holds the project
            // JSON, including a format field.
            project["format"] = "2024";
            File.WriteAllText(model, project.ToString());
            var output = new StringWriter();
            using (var session = TestHost.Start(output))
            {
                var document = session.Open(project).Document;
                var handedOn = new TaskCompletionSource<string>();
                // The controller's steps after the name dialog up to the upload, without its notices and page (WPF).
                new TPLPipeline<Document, string>()
                    .AddStep<Document, Tuple<string, string>>(DocManager.PrepareDataFiles)
                    .AddStepAsync<Tuple<string, string>, string>(files => ExtractorHelper.ExtractData(files.Item1, files.Item2,
                        new List<ElementId> { new ElementId(1) }, new List<ElementId> { new ElementId(2) }, default, null))
                    .AddStep<string, string>(folder => SimpleShareDataWrapper.GenerateCollaborationFile(folder, "Tower views"))
                    .SetResultCallback(handedOn.SetResult)
                    .Execute(document);
                // The pipeline runs asynchronously, so the test waits on the result callback,
                // capped at two minutes.
                Assert.True(handedOn.Task.Wait(TimeSpan.FromMinutes(2)));

                var file = handedOn.Task.Result;
                // The collaboration file takes the name given plus ".collaboration".
                Assert.Equal("Tower views.collaboration", Path.GetFileName(file));
                using (var zip = System.IO.Compression.ZipFile.OpenRead(file))
                {
                    var entries = zip.Entries.Select(entry => entry.FullName).ToList();
                    Assert.Contains("bubble.json", entries);
                    // The zip sits in the folder it packs but does not contain itself. Its
                    // bubble.json entry matches the bubble.json beside it.
                    Assert.DoesNotContain(Path.GetFileName(file), entries);
                    Assert.Equal(File.ReadAllText(Path.Combine(Path.GetDirectoryName(file), "bubble.json")),
                        new StreamReader(zip.GetEntry("bubble.json").Open()).ReadToEnd());
                }
                // Deletes the parent of the folder that holds the collaboration file, so the run's
                // output goes with it.
                DocManager.SafeDeleteFolder(Path.GetDirectoryName(Path.GetDirectoryName(file)));
            }
            File.Delete(model);
        }

        [Fact]
        public async Task PipelineRunsItsStepsInOrder()
        {
            var result = new TaskCompletionSource<string>();
            // Trace: 4 plus 1 is 5, times 10 is 50, then "value 50". The yielding async step still
            // hands its result on in order.
            new TPLPipeline<int, string>()
                .AddStep<int, int>(x => x + 1)
                .AddStepAsync<int, int>(async x => { await Task.Yield(); return x * 10; })
                .AddStep<int, string>(x => "value " + x)
                .SetResultCallback(result.SetResult)
                .Execute(4);
            Assert.Equal("value 50", await result.Task);
            // A pipeline with no steps throws ArgumentException when it is executed.
            Assert.Throws<ArgumentException>(() => new TPLPipeline<int, int>().Execute(1));
        }

        [Fact]
        public void AnalyticsCountTheSharedViewTypes()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output))
            {
                var document = session.Open(Project("/tmp/Tower.rvt")).Document;
                // As the start hands it over: the application, with this add-in's id active.
                var application = session.UIControlledApplication.ControlledApplication;
                application.ActiveAddInId = new AddInId(new Guid("7b1a3c2e-0330-4d3a-9f1e-34a0c0de0033"));
                SharedViewsAdpAnalytics.Instance.SetApplication(application);
                // Id 1 is the only 3D view, so ThreeD=1. Of the 2D ids, 99 is not in the model, so
                // FloorPlan counts only 2 and 3.
                SharedViewsAdpAnalytics.Instance.CollectViewTypeNum(document, new List<ElementId> { new ElementId(1) },
                    new List<ElementId> { new ElementId(2), new ElementId(3), new ElementId(99) });
                // The record checked is the last line starting with "AdpData:".
                var record = output.ToString().Split('\n').Last(line => line.StartsWith("AdpData:"));
                Assert.Contains("Rvt.Attr.SharedViews.FloorPlan=2", record);
                Assert.Contains("Rvt.Attr.SharedViews.ThreeD=1", record);
                Assert.Contains("Rvt.SharedViews", record);
            }
        }

        [Fact]
        public void LanguagesFallBackToEnglish()
        {
            // Dutch gives "nl" with the default tag. With the Custom_BCP47_lc tag it falls back to
            // "en".
            Assert.Equal("nl", ProductionHelper.getLanguageCode(Autodesk.Revit.ApplicationServices.LanguageType.Dutch));
            Assert.Equal("en", ProductionHelper.getLanguageCode(Autodesk.Revit.ApplicationServices.LanguageType.Dutch, ProductionHelper.LanguageTag.Custom_BCP47_lc));
            // A new document with no other settings gets the fixed contact-support address.
            Assert.Equal("https://knowledge.vendor.example/contact-support",
                Utility.GetContactSupportUrl(new Document(new Autodesk.Revit.ApplicationServices.Application())));
        }
    }
}

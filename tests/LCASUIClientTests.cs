/*
 * Tests the load combinations client add-in in a test host. It covers the command binding and its
 * debug-mode opt-out, the check-job command under different sign-in states and stored job ids, and
 * a service caller talking to a local analysis server. It also covers the helpers that save and
 * read load natures, cases, usages and combinations, and the UI state service. Loads builds a
 * model with a none nature, a Dead nature, a case DL1 numbered 1 and a usage. Sign-in, the stored
 * job fields, the debug modes and the saved user settings are process-wide state shared between
 * tests.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.LCASUIClient.Interop;
using Autodesk.LCASUIClient.Interop.Helpers;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using LCASService;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class LCASUIClientTests
    {
        private const string Manifest = "Autodesk.LCASUIClient";
        private const string Command = "ID_STRUCTURAL_SETTINGS_LOAD_COMB";

        /// <summary>
        /// Element JSON with an empty parameter object when none is given, so every item has a
        /// parameters key.
        /// </summary>
        private static JObject Item(long id, string @class, string name, object parameters = null) =>
            JObject.FromObject(new { id, @class, name, parameters = parameters ?? new { } });

        /// <summary>
        /// Ids 1 to 4 are taken here, so extra elements passed in use 5 and up; DL1 points at
        /// nature 2, Dead.
        /// </summary>
        private static JObject Loads(params JObject[] more) => TestHost.Model(new[]
        {
            Item(1, "LoadNature", "none"), Item(2, "LoadNature", "Dead"),
            Item(3, "LoadCase", "DL1", new { Number = 1, NatureId = new { id = 2 } }), Item(4, "LoadUsage", "Gravity"),
        }.Concat(more).ToArray());

        /// <summary>Runs the action with the console (where the host's dialogs print) captured.</summary>
        private static string Dialogs(Action action)
        {
            // The previous writer is kept so it can be put back even if the action throws;
            // otherwise later output would keep going into this StringWriter.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void StartupBindsTheLoadCombinationsCommandWhichOpensThePageWindow()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, Manifest))
            {
                session.Open(Loads());
                // The page is a WPF window: the command gets as far as creating it, which needs WPF.
                var outcome = session.Run(Command);
                Assert.StartsWith("failed", outcome);
                Assert.Contains("PresentationFramework", outcome);
            }
            // Checked from the startup log once the session has been disposed.
            Assert.Contains("binds command " + Command, output.ToString());
        }

        [Fact]
        public void TheOldLoadCombinationsUiDebugModeLeavesTheCommandToTheHost()
        {
            // Added before the host starts, since binding happens at startup, and removed in
            // finally because DebugModes is static.
            Autodesk.Revit.ApplicationServices.Application.DebugModes.Add("EnableOldLoadCombinationsUI");
            try
            {
                var output = new StringWriter();
                using (TestHost.Start(output, Manifest))
                {
                }
                Assert.DoesNotContain("binds command " + Command, output.ToString());
            }
            finally
            {
                Autodesk.Revit.ApplicationServices.Application.DebugModes.Remove("EnableOldLoadCombinationsUI");
            }
        }

        [Fact]
        public void CheckJobNeedsASignedInUser()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                session.Open(Loads());
                string outcome = null;
                // Dialog text goes to the console, so the run happens inside Dialogs to capture
                // it; outcome is assigned inside the lambda.
                var dialogs = Dialogs(() => outcome = session.Run("LCASUICheckJob"));
                Assert.Equal("Cancelled", outcome);
                Assert.Contains("No user signed in", dialogs);
            }
        }

        [Fact]
        public void CheckJobWithNoStoredJobSaysNoCallWasMade()
        {
            var web = AdWebServicesBase.GetInstance();
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                // Signed in only after the session has started; LoggedIn is cleared in finally.
                web.LoggedIn = true;
                web.AccessToken = "token-1";
                web.UserId = "user-1";
                try
                {
                    // The check reads the model's storage; this model holds no job, so what was read before is reset.
                    ExtensibleStorageHelper.SetStorageField(StorageFields.JobId, "other");
                    session.Open(Loads());
                    string outcome = null;
                    var dialogs = Dialogs(() => outcome = session.Run("LCASUICheckJob"));
                    // The opened model holds no job, so the command still succeeds but reports
                    // that the call failed.
                    Assert.Equal("Succeeded", outcome);
                    Assert.Contains("The call wasn't successful", dialogs);
                }
                finally
                {
                    web.LoggedIn = false;
                }
            }
        }

        [Fact]
        public void ServiceCallerGetsAndDeletesJobsOnlyWithTheUsersToken()
        {
            // A fresh folder for each run; the job file is named after its id, J1.
            var root = Path.Combine(Path.GetTempPath(), "lcas-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "jobs"));
            File.WriteAllText(Path.Combine(root, "jobs", "J1.json"), "{\"id\":\"J1\",\"status\":\"FAILED\",\"routine\":\"r\"}");
            var web = AdWebServicesBase.GetInstance();
            // The service's address and routine are user settings: the address points at this machine for the test. Mono's
            // settings file holds only the settings saved, and reads one it lacks as empty, so the routine is saved too.
            Autodesk.LCASUIClient.Settings1.Default.baseUrl = "http://localhost:48135/analysis/v1";
            Autodesk.LCASUIClient.Settings1.Default.RoutineId = "r";
            Autodesk.LCASUIClient.Settings1.Default.Save();
            using (var server = new AnalysisServer(root, new Uri("http://localhost:48135/")))
            {
                server.Start();
                try
                {
                    // Signed out: no token, no call.
                    Assert.Null(new Autodesk.LCASUIClient.LCASServiceCaller(new Autodesk.LCASUIClient.MessagesHelper(null)).GetJob("J1"));
                    web.LoggedIn = true;
                    web.AccessToken = "token-1";
                    var caller = new Autodesk.LCASUIClient.LCASServiceCaller(new Autodesk.LCASUIClient.MessagesHelper(null));
                    // Two separate GETs of the same job, both answered from J1.json.
                    Assert.Equal(("J1", "FAILED"), (caller.GetJob("J1").Id, caller.GetJob("J1").Status));
                    // Deleting returns text holding the job's FAILED status and removes J1.json,
                    // so the next GetJob throws instead of returning null as the signed-out call
                    // did.
                    Assert.Contains("FAILED", caller.DeleteJob("J1"));
                    Assert.False(File.Exists(Path.Combine(root, "jobs", "J1.json")));
                    Assert.ThrowsAny<Exception>(() => caller.GetJob("J1"));
                }
                finally
                {
                    web.LoggedIn = false;
                    Directory.Delete(root, true);
                    // Reset puts the user settings back, since the address and routine were saved
                    // to the settings file.
                    Autodesk.LCASUIClient.Settings1.Default.Reset();
                }
            }
        }

        [Fact]
        public void SavingThePageResolvesTheIdsOfRecordsCreatedInTheSameSave()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                var document = session.Open(Loads()).Document;
                // All four saves share one transaction, which is committed after the success
                // check.
                using (var transaction = new Transaction(document, "Load Combinations"))
                {
                    transaction.Start();
                    // Negative ids mark records created in this save; each save returns
                    // CreatedRecordsIdMap from those ids to the new element ids.
                    var usages = LoadCombinationUsageHelper.SaveLoadCombinationUsages(document, new LoadCombinationUsageSaveData
                    {
                        EditedLoadCombinationUsages = new LoadCombinationUsageData[0], DeletedLoadCombinationUsages = new long[0],
                        CreatedLoadCombinationUsages = new[] { new LoadCombinationUsageData { Id = -3, Name = "ULS" } },
                    });
                    var natures = LoadNatureHelper.SaveLoadNatures(document, new LoadNatureSaveData
                    {
                        EditedLoadNatures = new LoadNatureData[0], CreatedLoadNatures = new[] { new LoadNatureData { Id = -1, Name = "Live" } },
                    });
                    // Natures are saved first so their map can be passed here, where NatureId -1
                    // resolves to the Live nature just made.
                    var cases = LoadCaseHelper.SaveLoadCases(document, new LoadCaseSaveData
                    {
                        EditedLoadCases = new LoadCaseData[0], CreatedLoadCases = new[] { new LoadCaseData { Id = -2, Name = "LL1", NatureId = -1 } },
                    }, natures.CreatedRecordsIdMap);
                    // Gets the case and usage maps: usage -3 and case -2 are mapped to new ids,
                    // while usage 4 and case 3 are existing ids kept as they are.
                    var combinations = LoadCombinationHelper.SaveLoadCombinations(document, new LoadCombinationSaveData
                    {
                        EditedLoadCombinations = new LoadCombinationData[0],
                        CreatedLoadCombinations = new[]
                        {
                            new LoadCombinationData
                            {
                                Id = -4, Name = "C1", Type = "Envelope", State = "Ultimate", UsageIds = new long[] { -3, 4 },
                                Components = new[] { new LoadCombinationComponentData { LoadCaseId = -2, Factor = 1.5 }, new LoadCombinationComponentData { LoadCaseId = 3, Factor = 1.35 } },
                            },
                        },
                    }, cases.CreatedRecordsIdMap, usages.CreatedRecordsIdMap);
                    Assert.True(usages.Success && natures.Success && cases.Success && combinations.Success);
                    transaction.Commit();
                }
                var liveCase = LoadCaseHelper.GetLoadCases(document).Single(c => c.Name == "LL1");
                Assert.Equal(LoadNatureHelper.GetLoadNatures(document).Single(n => n.Name == "Live").Id, liveCase.NatureId);
                // DL1 already has number 1, so the new case gets 2.
                Assert.Equal(2, liveCase.Number);
                var combination = LoadCombinationHelper.GetLoadCombinations(document).Single();
                Assert.Equal(new[] { LoadCombinationUsageHelper.GetLoadCombinationUsages(document).Single(u => u.Name == "ULS").Id, 4L }, combination.UsageIds);
                // Each factor stays paired with its case, in the order given.
                Assert.Equal(new[] { (liveCase.Id, 1.5), (3L, 1.35) }, combination.Components.Select(c => (c.LoadCaseId, c.Factor)));
                Assert.Equal(("Envelope", "Ultimate"), (combination.Type, combination.State));
                // The saved model keeps what the save made.
                var saved = session.Save();
                Assert.Contains(saved["elements"], e => (string)e["class"] == "LoadCombination" && (string)e["name"] == "C1");
            }
        }

        [Fact]
        public void DuplicateNamesAreReportedWithTheirErrorKeys()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                // Adds case DL2 with id 5 and number 2, so the model holds cases named DL1 and
                // DL2.
                var document = session.Open(Loads(Item(5, "LoadCase", "DL2", new { Number = 2, NatureId = new { id = 2 } }))).Document;
                // Creating a case named DL1 clashes with the existing one; the error carries a key
                // and the clashing name as its metadata.
                var created = LoadCaseHelper.SaveLoadCases(document, new LoadCaseSaveData
                {
                    EditedLoadCases = new LoadCaseData[0], CreatedLoadCases = new[] { new LoadCaseData { Id = -1, Name = "DL1", NatureId = -1 } },
                }, new System.Collections.Generic.Dictionary<long, long>());
                Assert.Equal(("REVIT_UNIQUE_LOADCASE_NAME_CREATE_ERROR_NAME", "DL1"), (created.Error.ErrorMessage, created.Error.MetaData));
                // Renaming DL2 to DL1 clashes as well, with the edit key; the count staying at 2
                // shows neither save added or renamed a case.
                var edited = LoadCaseHelper.SaveLoadCases(document, new LoadCaseSaveData
                {
                    EditedLoadCases = new[] { new LoadCaseData { Id = 5, Name = "DL1", NatureId = 2 } }, CreatedLoadCases = new LoadCaseData[0],
                }, new System.Collections.Generic.Dictionary<long, long>());
                Assert.Equal("REVIT_UNIQUE_LOADCASE_NAME_EDIT_ERROR_NAME", edited.Error.ErrorMessage);
                Assert.Equal(2, LoadCaseHelper.GetLoadCases(document).Length);
            }
        }

        [Fact]
        public void NaturesHideNoneAndReuseANatureNamedAfterAColon()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                var document = session.Open(Loads()).Document;
                // The none nature, id 1, is left out of the list.
                Assert.Equal(new[] { "Dead" }, LoadNatureHelper.GetLoadNatures(document).Select(n => n.Name));
                // The text after "LC1: " matches Dead, so the existing nature with id 2 is
                // returned rather than a new one.
                var reused = LoadNatureHelper.CreateLoadNature(document, new LoadNatureData { Id = -1, Name = "LC1: Dead" });
                Assert.Equal(2L, reused.Value.Id);
                // A case with no nature gets the "none" nature.
                var loadCase = LoadCaseHelper.CreateLoadCase(document, new LoadCaseData { Id = -2, Name = "X", NatureId = -1 }, new System.Collections.Generic.Dictionary<long, long>());
                // -1 isn't in the empty map, so the case falls back to nature 1, none.
                Assert.Equal(1L, loadCase.Value.NatureId);
                // Four elements from Loads plus the new case make five, so the reuse created no
                // nature.
                Assert.Equal(5, document.AllElements.Count());
            }
        }

        [Fact]
        public void StoredJobSurvivesTheModelFile()
        {
            JObject saved;
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                var document = session.Open(Loads()).Document;
                // The fields are set on the helper first, then written into the model inside a
                // transaction.
                ExtensibleStorageHelper.SetStorageField(StorageFields.JobId, "J7");
                ExtensibleStorageHelper.SetStorageField(StorageFields.CountryName, "Poland");
                using (var transaction = new Transaction(document, "Store"))
                {
                    transaction.Start();
                    ExtensibleStorageHelper.WriteToStorage(document);
                    transaction.Commit();
                }
                // The saved JSON is reopened in a second session below.
                saved = session.Save();
            }
            // Overwrites the job id held in memory, so a J7 seen later has to come from the
            // reopened model's storage.
            ExtensibleStorageHelper.SetStorageField(StorageFields.JobId, "other");
            var root = Path.Combine(Path.GetTempPath(), "lcas-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "jobs"));
            File.WriteAllText(Path.Combine(root, "jobs", "J7.json"), "{\"id\":\"J7\",\"status\":\"PROCESSING\",\"routine\":\"r\"}");
            var web = AdWebServicesBase.GetInstance();
            // The address and routine are saved the same way as in the service caller test and
            // reset in finally.
            Autodesk.LCASUIClient.Settings1.Default.baseUrl = "http://localhost:48135/analysis/v1";
            Autodesk.LCASUIClient.Settings1.Default.RoutineId = "r";
            Autodesk.LCASUIClient.Settings1.Default.Save();
            using (var server = new AnalysisServer(root, new Uri("http://localhost:48135/")))
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                server.Start();
                web.LoggedIn = true;
                web.AccessToken = "token-1";
                web.UserId = "user-1";
                try
                {
                    // The reopened model's check reads its stored job and asks the service for it (under Mono the answer's
                    // handling, which names the page's WPF type, fails to load, and the check reports an error).
                    session.Open(saved);
                    // The analysis server's request line, captured from the console, shows J7 was
                    // asked for.
                    Assert.Contains("analysis service: GET /analysis/v1/jobs/J7", Dialogs(() => session.Run("LCASUICheckJob")));
                }
                finally
                {
                    web.LoggedIn = false;
                    Directory.Delete(root, true);
                    Autodesk.LCASUIClient.Settings1.Default.Reset();
                }
                // Checked after the finally block: reopening the model loaded both stored fields
                // back into the helper.
                Assert.Equal(("J7", "Poland"), (ExtensibleStorageHelper.GetStorageField(StorageFields.JobId), ExtensibleStorageHelper.GetStorageField(StorageFields.CountryName)));
            }
        }

        [Fact]
        public void WindowStateIsReadFromTheSavedUiState()
        {
            var service = new UiStateService();
            // saveUiState takes JSON text, and getWindowProps reads the size and position from its
            // windowProps object.
            service.saveUiState("{\"windowProps\":{\"WindowSize\":{\"Width\":900,\"Height\":600},\"WindowPosition\":{\"X\":10,\"Y\":20}}}");
            var props = service.getWindowProps();
            Assert.Equal((900, 600, 10, 20), (props.WindowSize.Width, props.WindowSize.Height, props.WindowPosition.X, props.WindowPosition.Y));
            // After text that isn't JSON is saved, getWindowProps returns null instead of the
            // earlier state and doesn't throw.
            service.saveUiState("not json");
            Assert.Null(service.getWindowProps());
        }
    }
}

/*
 * Drives the coordination add-ins' commands in a test host against small JSON models, checking
 * which commands are offered, what associations between analytical and physical elements they
 * store, and how far they get where Mono can't load WPF. Frame builds the base model, and tests
 * edit its selection, pick list and elements before opening it. Click calls debug-ribbon commands
 * directly, and Counterparts reads associations back through the host's helper. The cloud tests
 * serve canned replies from a local ConfigServer and point LightboxCore at it, and several tests
 * switch the process-wide debug mode and sign-in flag, restoring them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.CoordinationModelDB;
using Autodesk.CoordinationModelDB.ForgeUtils;
using Autodesk.LightboxDB;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.Proxy.DB;
using CloudConfigService;
using Host;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Tests
{
    /// <summary>Part 043, the change-review panes and association commands.</summary>
    public class LightboxUITests
    {
        /// <summary>
        /// These command ids are passed to session.Run and are also matched against the host's
        /// "binds command" output.
        /// </summary>
        private const string AddAssociation = "ID_COORDINATION_ADD_LOCAL_ASSOCIATION";
        private const string RemoveAssociation = "ID_COORDINATION_REMOVE_ASSOCIATION";
        private const string HighlightCounterparts = "ID_COORDINATION_HIGHLIGHT_ASSOCIATIONS";

        /// <summary>An analytical column (2), a physical column (3) and a wall (4): the analytical one selected, the other two picked.</summary>
        private static JObject Frame()
        {
            // Each call builds new element objects, so one test's edits never reach another's
            // model.
            var model = TestHost.Model(
                JObject.FromObject(new { id = 2, @class = "AnalyticalMember", category = "OST_ColumnAnalytical", name = "Column A1" }),
                JObject.FromObject(new { id = 3, @class = "Element", category = "OST_StructuralColumns", name = "Column 1" }),
                JObject.FromObject(new { id = 4, @class = "Element", category = "OST_Walls", name = "Wall 1" }));
            // Selection is what is selected when the model opens, and pick is what the host's pick
            // prompt returns.
            model["selection"] = new JArray(2);
            model["pick"] = new JArray(3, 4);
            return model;
        }

        /// <summary>
        /// Gives null when the element has no parameters or no AssociatedElements, through the ?.
        /// and the JToken-to-string cast; Single throws if the id is missing.
        /// </summary>
        private static string Associated(JObject saved, long id) => (string)saved["elements"].Single(e => (long)e["id"] == id)["parameters"]?["AssociatedElements"];

        [Fact]
        public void TheAnalyticalElementIsAssociatedWithThePickedPhysicalElements()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "Autodesk.LightboxUI"))
            {
                session.Open(Frame());
                Assert.Equal("executed", session.Run(AddAssociation));
                var saved = session.Save();
                // The analytical side lists both picked ids separated by a space, and each
                // physical element points back to 2 alone.
                Assert.Equal("3 4", Associated(saved, 2));
                Assert.Equal("2", Associated(saved, 3));
                Assert.Equal("2", Associated(saved, 4));
                // The analytical element stays selected, so the command can run again on it.
                Assert.Equal(new long[] { 2 }, saved["selection"].Select(id => (long)id));
            }
            // The command must also appear as bound in the host's output.
            Assert.Contains("binds command " + AddAssociation, output.ToString());
        }

        [Fact]
        public void CounterpartsAreHighlightedThenTheAssociationsRemoved()
        {
            using (var session = TestHost.Start(new StringWriter(), "Autodesk.LightboxUI"))
            {
                var document = session.Open(Frame()).Document;
                session.Run(AddAssociation);
                Assert.Equal("executed", session.Run(HighlightCounterparts));
                // The ids are sorted because the test only checks which references are
                // highlighted, not their order.
                Assert.Equal(new long[] { 3, 4 }, LightboxClientManagerProxy.GetInstance().GetHighlightedReferences(document).Select(r => r.ElementId.Value).OrderBy(v => v));
                // The highlight is applied as temporary graphics overrides in the selection
                // colour.
                Assert.True(TemporaryElementGraphicsOverrides.HasAnyTemporaryGraphicsOverridesWithSelectionColor(document));
                // A new selection while no changes pane is shown takes the highlight off.
                session.Run("SELECT:2");
                Assert.False(TemporaryElementGraphicsOverrides.HasAnyTemporaryGraphicsOverridesWithSelectionColor(document));

                // The selection is still element 2, so the removal acts on all of 2's
                // associations.
                Assert.Equal("executed", session.Run(RemoveAssociation));
                var saved = session.Save();
                // Every side is cleared: 2 loses "3 4", and 3 and 4 each lose "2".
                Assert.Null(Associated(saved, 2));
                Assert.Null(Associated(saved, 3));
                Assert.Null(Associated(saved, 4));
                // With the associations gone, neither command is offered for the element.
                Assert.Equal("disabled", session.Run(HighlightCounterparts));
                Assert.Equal("disabled", session.Run(RemoveAssociation));
            }
        }

        [Fact]
        public void AnAssociationStartsFromOneAnalyticalElementOutsideFamilies()
        {
            using (var session = TestHost.Start(new StringWriter(), "Autodesk.LightboxUI"))
            {
                // A physical element selected: the association starts from an analytical one.
                var model = Frame();
                model["selection"] = new JArray(3);
                session.Open(model);
                // With only physical column 3 selected, the command is disabled.
                Assert.Equal("disabled", session.Run(AddAssociation));
                // Two elements selected.
                model["selection"] = new JArray(2, 3);
                // The edited model is opened again in the same session so the new selection takes
                // effect.
                session.Open(model);
                Assert.Equal("disabled", session.Run(AddAssociation));
                // A family document.
                model["selection"] = new JArray(2);
                model["familyDocument"] = true;
                session.Open(model);
                Assert.Equal("disabled", session.Run(AddAssociation));
            }
        }

        [Fact]
        public void AnAssociationNeedsAPhysicalElementPicked()
        {
            using (var session = TestHost.Start(new StringWriter(), "Autodesk.LightboxUI"))
            {
                // Only another analytical element picked: the host refuses an association with no physical side, and nothing changes.
                var model = Frame();
                ((JArray)model["elements"]).Add(JObject.FromObject(new { id = 5, @class = "AnalyticalMember", category = "OST_BeamAnalytical", name = "Beam A1" }));
                model["pick"] = new JArray(5);
                session.Open(model);
                // A command that throws gives an outcome starting with "failed:" followed by the
                // exception type.
                Assert.StartsWith("failed: ArgumentException", session.Run(AddAssociation));
                var saved = session.Save();
                Assert.Null(Associated(saved, 2));
                Assert.Null(Associated(saved, 5));
            }
        }

        /// <summary>
        /// Only counterparts in this document are returned, sorted by id so comparisons don't
        /// depend on order; the helper also fills the external map, which is ignored here.
        /// </summary>
        private static IEnumerable<long> Counterparts(Document document, long id)
        {
            IList<Reference> local = new List<Reference>();
            var external = new Dictionary<ElementId, HashSet<string>>();
            // Both collections are passed by ref for the helper to fill.
            RevitAssociationsHelper.GetValidCounterpartsForElement(document, new Reference(document.GetElement(new ElementId(id))), ref local, ref external);
            return local.Select(r => r.ElementId.Value).OrderBy(v => v);
        }

        /// <summary>A click on a debug ribbon button (whose buttons don't load under Mono): the user picks the given elements.</summary>
        private static void Click(HostSession session, Autodesk.Revit.UI.IExternalCommand command, params long[] picks)
        {
            // The picked ids stand in for the user's clicks, so the command's pick prompts get
            // these elements.
            session.ActiveUIDocument.Selection.PickedElementIds = picks.Select(id => new ElementId(id)).ToList();
            // The message and the command's Result are ignored, so a failing command only shows up
            // in the assertions that follow.
            var message = string.Empty;
            command.Execute(new Autodesk.Revit.UI.ExternalCommandData(session.UIApplication), ref message, new ElementSet());
        }

        [Fact]
        public void RemovingAssociationsTakesTheStoresOnlyUnderTheDebugMode()
        {
            using (var session = TestHost.Start(new StringWriter(), "Autodesk.LightboxUI"))
            {
                var model = Frame();
                // With physical column 3 selected, the removal commands below act on 3.
                model["selection"] = new JArray(3);
                var document = session.Open(model).Document;
                // The debug command puts the association of 2 with 3 and 4 into the associations
                // store.
                Click(session, new Autodesk.LightboxUI.AddMMAssociationCmd(), 2, 3, 4);
                // Without it the host's analytical associations are removed, and the associations store keeps its own.
                Assert.Equal("executed", session.Run(RemoveAssociation));
                // Without the debug mode, 3 still has 2 as its counterpart afterwards.
                Assert.Equal(new long[] { 2 }, Counterparts(document, 3));
                // DebugModes is shared by the whole process, so the mode is removed in finally and
                // can't leak into other tests.
                Application.DebugModes.Add("Lightbox_Changes");
                try
                {
                    Assert.Equal("executed", session.Run(RemoveAssociation));
                    Assert.Empty(Counterparts(document, 3));
                    // With the debug mode, only 3's link to 2 goes: 3 has no counterparts left,
                    // and 2 keeps wall 4.
                    Assert.Equal(new long[] { 4 }, Counterparts(document, 2));
                }
                finally
                {
                    Application.DebugModes.Remove("Lightbox_Changes");
                }
            }
        }

        [Fact]
        public void TheDebugRibbonsManyToManyAssociationsAreMadeEditedAndRemoved()
        {
            using (var session = TestHost.Start(new StringWriter(), "Autodesk.LightboxUI"))
            {
                var model = Frame();
                ((JArray)model["elements"]).Add(JObject.FromObject(new { id = 5, @class = "Element", category = "OST_StructuralColumns", name = "Column 2" }));
                var document = session.Open(model).Document;
                // This local function hides the static Click and binds it to this session.
                void Click(Autodesk.Revit.UI.IExternalCommand command, params long[] picks) => LightboxUITests.Click(session, command, picks);
                // The physical column and wall with the analytical column.
                Click(new Autodesk.LightboxUI.AddMMAssociationCmd(), 2, 3, 4);
                Assert.Equal(new long[] { 3, 4 }, Counterparts(document, 2));
                // The second column joins the first column's side.
                Click(new Autodesk.LightboxUI.AddElementsToMMAssocCmd(), 3, 5);
                Assert.Equal(new long[] { 3, 4, 5 }, Counterparts(document, 2));
                Assert.Equal(new long[] { 2 }, Counterparts(document, 5));
                // The first column leaves the analytical column's association.
                Click(new Autodesk.LightboxUI.RemoveElementsFromMMAssocCmd(), 2, 3);
                Assert.Equal(new long[] { 4, 5 }, Counterparts(document, 2));
                Assert.Empty(Counterparts(document, 3));
                // A deleted element's associations go with it (the part's association updater).
                using (var transaction = new Transaction(document, "Delete"))
                {
                    // Revit only accepts document changes inside a started transaction, so the
                    // delete is committed through one.
                    transaction.Start();
                    document.Delete(new ElementId(5));
                    transaction.Commit();
                }
                Assert.Equal(new long[] { 4 }, Counterparts(document, 2));
                // All of the analytical column's associations go.
                Click(new Autodesk.LightboxUI.RemoveMMAssociationCmd(), 2);
                Assert.Empty(Counterparts(document, 2));
                Assert.Empty(Counterparts(document, 4));
            }
        }

        [Fact]
        public void TheDebugChangeCommandsRunUpToTheirWindows()
        {
            // The mode stays on for the whole session and is removed in finally.
            Application.DebugModes.Add("Lightbox_Changes");
            try
            {
                var output = new StringWriter();
                using (var session = TestHost.Start(output, "Autodesk.LightboxUI"))
                {
                    // A cloud model's link type (6) and its placed instance (7).
                    var model = Frame();
                    ((JArray)model["elements"]).Add(JObject.FromObject(new { id = 6, @class = "Element", name = "Tower", parameters = new Dictionary<string, object>
                    {
                        ["ExternalDataId"] = "7b0c9a52-2e1f-4f4e-9d3a-56a1c0de0043", ["ExternalDataServerId"] = BIM360ExternalDataTypeServer.Id.ToString(),
                        ["ExternalDataProperty:PathType"] = "Cloud", ["ExternalDataProperty:ProjectId"] = "b.p1", ["ExternalDataProperty:ItemId"] = ItemId,
                    } }));
                    ((JArray)model["elements"]).Add(JObject.FromObject(new { id = 7, @class = "Element", name = "Tower", parameters = new { ExternalDataLinkTypeId = new { id = 6 } } }));
                    model["selection"] = new JArray(3);
                    session.Open(model);
                    // The rules of an element's associations are shown in a WPF window, which Mono can't load.
                    Assert.Equal("disabled", session.Run("ID_COORDINATION_APPLICABLE_RULES"));
                    Click(session, new Autodesk.LightboxUI.AddMMAssociationCmd(), 2, 3, 4);
                    // Once 3 is associated, the command runs until the WPF assembly fails to load.
                    Assert.Contains("PresentationFramework", session.Run("ID_COORDINATION_APPLICABLE_RULES"));
                    // Checking a cloud link's changes shows the changes pane (a WPF page) first.
                    Assert.Equal("disabled", session.Run("ID_COORDINATION_CHECK_CHANGES"));
                    session.Run("SELECT:7");
                    Assert.Equal("executed", session.Run("ID_COORDINATION_CHECK_CHANGES"));
                    // The debug ribbon's counterpart highlight shows a message box (WPF) where none is found: Mono stops it before its first line.
                    Assert.Contains("PresentationFramework", Assert.Throws<FileNotFoundException>(() => Click(session, new Autodesk.LightboxUI.CmdHighlightCounterpart(), 3)).Message);
                }
                Assert.Contains("binds command ID_COORDINATION_CHECK_CHANGES", output.ToString());
            }
            finally
            {
                Application.DebugModes.Remove("Lightbox_Changes");
            }
        }

        [Fact]
        public void CheckingChangesReloadsACloudLinkAtItsNewestVersionAndStoresTheChangesAtIdle()
        {
            // Version 1 of the cloud model has its view too: the tower, the beam named otherwise and a wall, no slab.
            const string version1 = "dXJuOnR3LTE_dmVyc2lvbj0x";
            var root = Cloud();
            var versions = JObject.Parse(File.ReadAllText(Path.Combine(root, $"data/v1/projects/b.p1/items/{ItemId}/versions")));
            // Entry 0 is version 1: it gets a derivatives link to the id above.
            versions["data"][0]["relationships"] = JObject.FromObject(new { derivatives = new { data = new { id = version1 } } });
            CoordinationModelDBTests.Write(root, $"data/v1/projects/b.p1/items/{ItemId}/versions", versions);
            // Version 1's manifest is a copy of version 2's, so both versions have the same 3D
            // view guid, g-3d.
            CoordinationModelDBTests.Write(root, $"modelderivative/v2/designdata/{version1}/manifest", JObject.Parse(File.ReadAllText(Path.Combine(root, $"modelderivative/v2/designdata/{Version2}/manifest"))));
            CoordinationModelDBTests.Write(root, $"modelderivative/v2/designdata/{version1}/metadata/g-3d/properties", new
            {
                data = new { collection = new object[] { new { objectid = 1, externalId = "e-tower" }, new { objectid = 2, externalId = "e-beam", name = "Girder" }, new { objectid = 4, externalId = "e-wall" } } },
            });
            var model = Frame();
            // Store reference 1 tracks the cloud item at version 1; it is serialized into the
            // project information, keyed by LightboxProjectId "lb-043".
            var store = new { References = new[] { new { Id = 1, ProjectId = "b.p1", LineageId = ItemId, LastKnownVersion = 1 } } };
            ((JArray)model["elements"]).Add(JObject.FromObject(new { id = 1, @class = "ProjectInfo", name = "Project Information",
                parameters = new { LightboxProjectId = "lb-043", LightboxRepository = JsonConvert.SerializeObject(store) } }));
            ((JArray)model["elements"]).Add(JObject.FromObject(new { id = 6, @class = "Element", name = "Tower", parameters = new Dictionary<string, object>
            {
                ["ExternalDataId"] = "7b0c9a52-2e1f-4f4e-9d3a-56a1c0de0043", ["ExternalDataServerId"] = BIM360ExternalDataTypeServer.Id.ToString(),
                ["ExternalDataProperty:PathType"] = "Cloud", ["ExternalDataProperty:ProjectId"] = "b.p1", ["ExternalDataProperty:ItemId"] = ItemId,
                ["ExternalDataProperty:Version"] = "1", ["ExternalDataProperty:ViewName"] = "3D",
            } }));
            ((JArray)model["elements"]).Add(JObject.FromObject(new { id = 7, @class = "Element", name = "Tower", parameters = new { ExternalDataLinkTypeId = new { id = 6 } } }));
            model["selection"] = new JArray(7);
            // The sign-in flag and the link server are global, so the flag is saved here to be
            // restored in finally.
            var signedIn = AdWebServicesBase.GetInstance().LoggedIn;
            var server = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();
            Application.DebugModes.Add("Lightbox_Changes");
            var output = new StringWriter();
            // This port is different from the other cloud tests' ports 48174 and 48175.
            using (var cloud = new ConfigServer(root, new Uri("http://localhost:48176/")))
            using (var session = TestHost.Start(output, "Autodesk.CoordinationModelDB", "Autodesk.LightboxUI"))
            {
                try
                {
                    cloud.Start();
                    // The service address is global and has to be set before any request is made.
                    LightboxCore.ServiceEndpoint.Address = new Uri("http://localhost:48176/");
                    AdWebServicesBase.GetInstance().LoggedIn = true;
                    // Under Mono the start ends at the changes pane's WPF page, before it hands the link server the change library's proxy.
                    server.LightboxProxy = LightboxProxyImpl.Instance;
                    var document = session.Open(model).Document;
                    // The command shows the changes pane before it asks for the update: under Mono its WPF page stops it there, so the
                    // update it asks for next is asked here.
                    Assert.Equal("executed", session.Run("ID_COORDINATION_CHECK_CHANGES"));
                    // The link starts at version 1, as its Version property says, and the explicit
                    // update moves it to 2.
                    Assert.Equal("1", ExternalDataTypeManager.GetExternalDataType(document, new ElementId(6)).GetProperty("Version"));
                    ExternalDataTypeManager.BeginUpdateLinkToLatestExternalData(document, new ElementId(6));
                    Assert.Equal("2", ExternalDataTypeManager.GetExternalDataType(document, new ElementId(6)).GetProperty("Version"));
                    // The changes are worked out in the background and reach the store when the host is idle.
                    for (int i = 0; i < 100 && LightboxCore.Engine.ChangesTracker.GetObjectChanges("lb-043", 1).Count == 0; i++)
                    {
                        System.Threading.Thread.Sleep(50);
                        session.Idle();
                    }
                    var changes = LightboxCore.Engine.ChangesTracker.GetObjectChanges("lb-043", 1).ToDictionary(c => c.ExternalId, c => c.ChangeType);
                    // Version 1 holds e-tower, e-beam and e-wall, and version 2 holds e-tower,
                    // e-beam and e-slab: the slab is added, the wall deleted, the beam's data
                    // differs, and the unchanged tower isn't listed.
                    Assert.Equal(new Dictionary<string, LightboxCore.Model.ChangeTypeEnum> { ["e-beam"] = LightboxCore.Model.ChangeTypeEnum.MODIFY, ["e-slab"] = LightboxCore.Model.ChangeTypeEnum.ADD, ["e-wall"] = LightboxCore.Model.ChangeTypeEnum.DELETE }, changes);
                    // The store's reference now records version 2 as last known.
                    Assert.Equal(2, LightboxCore.Engine.GetReferencesRepository("lb-043").FindById(1).LastKnownVersion);
                    // The link is at the newest version now: the update reloads nothing.
                    Assert.False(server.UpdateToLatestExternalData(document, new ElementId(6), ExternalDataTypeManager.GetExternalDataType(document, new ElementId(6))));
                }
                finally
                {
                    // The proxy, the sign-in flag and the debug mode are put back even when an
                    // assertion fails.
                    server.LightboxProxy = null;
                    AdWebServicesBase.GetInstance().LoggedIn = signedIn;
                    Application.DebugModes.Remove("Lightbox_Changes");
                }
            }
        }

        [Fact]
        public void TheChangesReviewCommandRunsUpToItsPane()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "Autodesk.LightboxUI"))
            {
                session.Open(Frame());
                // The pane's page is WPF: where WPF is absent the start ends at it, with the command bound and no pane to show.
                Assert.Equal("executed", session.Run("ID_COORDINATIONMODEL_CHANGESREVIEW"));
            }
            Assert.Contains("binds command ID_COORDINATIONMODEL_CHANGESREVIEW", output.ToString());
        }

        [Fact]
        public void TheDumpCommandWritesTheCoordinationStateFiles()
        {
            // A unique temporary folder catches the dump files.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lightbox043-" + Guid.NewGuid().ToString("N"))).FullName;
            var current = Environment.CurrentDirectory;
            Application.DebugModes.Add("Lightbox_Changes");
            try
            {
                using (var session = TestHost.Start(new StringWriter(), "Autodesk.LightboxUI"))
                {
                    session.Open(Frame());
                    // The working directory is switched only after Open, so the dumps land in the
                    // temporary folder.
                    Environment.CurrentDirectory = folder;
                    var message = string.Empty;
                    var command = new Autodesk.LightboxUI.DumpCoordinationStateCmd();
                    Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, command.Execute(new Autodesk.Revit.UI.ExternalCommandData(session.UIApplication), ref message, new ElementSet()));
                    // Running the command a second time writes a second file, which the count of 2
                    // below relies on.
                    command.Execute(new Autodesk.Revit.UI.ExternalCommandData(session.UIApplication), ref message, new ElementSet());
                }
            }
            finally
            {
                Environment.CurrentDirectory = current;
                Application.DebugModes.Remove("Lightbox_Changes");
            }
            // The names are sorted so that the first file read is always the same one.
            var dumps = Directory.GetFiles(folder, "LBCoordinationState_*.json").OrderBy(f => f).ToList();
            Assert.Equal(2, dumps.Count);
            // No cloud model is linked: the state asks for one.
            Assert.Equal("Start coordination - Link cloud view", (string)JObject.Parse(File.ReadAllText(dumps[0]))["_stateDesc"]);
        }

        [Fact]
        public void TheExecuteRulesButtonRunsTheRuleScriptsOfTheElementsWhoseCounterpartsChanged()
        {
            // CreateDirectory also makes the missing parent, and Parent gives the root folder that
            // holds Scripts.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lightbox043-" + Guid.NewGuid().ToString("N"), "Scripts")).Parent.FullName;
            // The rule's script in the script folder: a selection node, which the run hands the element, into an output node.
            File.WriteAllText(Path.Combine(folder, "Scripts", "Copy marks.dyn"), JsonConvert.SerializeObject(new
            {
                Name = "Copy marks",
                Nodes = new object[]
                {
                    new { ConcreteType = "Dynamo.Nodes.DSModelElementsSelection, DSRevitNodesUI", Id = Guid.NewGuid(), Outputs = new[] { new { Id = "out" } } },
                    new { ConcreteType = "CoreNodeModels.Watch, CoreNodeModels", Id = Guid.NewGuid(), Inputs = new[] { new { Id = "in" } } },
                },
                Connectors = new[] { new { Start = "out", End = "in" } },
            }));
            var rule = Guid.NewGuid();
            // The rule is registered under a new Guid with the same name as the script.
            LightboxCore.Engine.RulesManager.Register(new LightboxCore.Model.Rule { RuleId = rule, Name = "Copy marks" });
            // The physical column (3) is associated under the rule's set with the cloud model's beam, which changed; 8 is a placed cloud model.
            var store = new
            {
                References = new[] { new { Id = 1, ProjectId = "b.p1", LineageId = ItemId, LastKnownVersion = 1 } },
                Associations = new[] { new { LocalId = "3", ReferenceId = 1, ExternalId = "e-beam", RulesSetId = 1, Version = 1 } },
                RulesSets = new[] { new { Id = 1, Rules = new[] { rule } } },
                Changes = new Dictionary<int, object> { [1] = new[] { new { ExternalId = "e-beam", ChangeType = "MODIFY" } } },
            };
            var model = Frame();
            ((JArray)model["elements"]).Add(JObject.FromObject(new { id = 1, @class = "ProjectInfo", name = "Project Information",
                parameters = new { LightboxProjectId = "lb-043-rules", LightboxRepository = JsonConvert.SerializeObject(store) } }));
            ((JArray)model["elements"]).Add(JObject.FromObject(new { id = 8, @class = "DirectShape", name = "Tower" }));
            var current = Environment.CurrentDirectory;
            try
            {
                using (var session = TestHost.Start(new StringWriter(), "Autodesk.LightboxUI"))
                {
                    session.Open(model);
                    // The working directory becomes the folder that holds Scripts while the
                    // command runs.
                    Environment.CurrentDirectory = folder;
                    Click(session, new Autodesk.LightboxUI.CmdApplyRulesOnChanges(), 8);
                    var workspace = Dynamo.Applications.DynamoRevit.RevitDynamoModel.CurrentWorkspace;
                    Assert.Equal("Copy marks", workspace.Name);
                    // The watch node holds "3": the selection node got column 3, the local element
                    // associated with the changed beam.
                    Assert.Equal(new[] { "3" }, (List<string>)workspace.Nodes.Last().CachedValue);
                    // Once the rules have run, no changes are left for reference 1.
                    Assert.Empty(LightboxCore.Engine.ChangesTracker.GetObjectChanges("lb-043-rules", 1));
                }
            }
            finally
            {
                // The working directory is restored even when the command or an assertion throws.
                Environment.CurrentDirectory = current;
            }
        }

        /// <summary>
        /// The cloud item id and version 2's derivative id are used as segments in the served
        /// paths.
        /// </summary>
        private const string ItemId = "urn:adsk.wipprod:dm.lineage:Tw-1";
        private const string Version2 = "dXJuOnR3LTE_dmVyc2lvbj0y";

        /// <summary>The cloud service's answers: an item with versions 1 and 2 (labels 1 and 2), version 2's manifest and its view's objects.</summary>
        private static string Cloud()
        {
            // Each reply is written under root at a path shaped like the service request, for
            // ConfigServer to serve.
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cloud043-" + Guid.NewGuid().ToString("N"))).FullName;
            // Two versions, but only v2 links to derivatives.
            CoordinationModelDBTests.Write(root, $"data/v1/projects/b.p1/items/{ItemId}/versions", new
            {
                data = new object[]
                {
                    new { type = "versions", id = "v1", attributes = new { versionNumber = 1, extension = new { data = new { revisionDisplayLabel = 1 } } } },
                    new
                    {
                        type = "versions", id = "v2", attributes = new { versionNumber = 2, extension = new { data = new { revisionDisplayLabel = 2 } } },
                        relationships = new { derivatives = new { data = new { id = Version2 } } },
                    },
                },
            });
            // One svf derivative with a single 3D view whose guid is g-3d.
            CoordinationModelDBTests.Write(root, $"modelderivative/v2/designdata/{Version2}/manifest", new
            {
                urn = Version2,
                derivatives = new[] { new { outputType = "svf", children = new[] { new { role = "geometry", name = "3D", guid = "g-3d", children = new object[0] } } } },
            });
            var metadata = $"modelderivative/v2/designdata/{Version2}/metadata/g-3d";
            // The object tree: tower 1 holds beam 2 and slab 3.
            CoordinationModelDBTests.Write(root, metadata + "/index.json", new
            {
                data = new { objects = new[] { new { objectid = 1, name = "Tower", objects = new[] { new { objectid = 2, name = "Beam" }, new { objectid = 3, name = "Slab" } } } } },
            });
            // Maps each object id to its external id.
            CoordinationModelDBTests.Write(root, metadata + "/properties", new
            {
                data = new { collection = new[] { new { objectid = 1, externalId = "e-tower" }, new { objectid = 2, externalId = "e-beam" }, new { objectid = 3, externalId = "e-slab" } } },
            });
            return root;
        }

        [Fact]
        public void AVersionDiffReadsTheViewsObjectsAndTheirViewerIdsByVersion()
        {
            var signedIn = AdWebServicesBase.GetInstance().LoggedIn;
            using (var cloud = new ConfigServer(Cloud(), new Uri("http://localhost:48174/")))
            {
                cloud.Start();
                LightboxCore.ServiceEndpoint.Address = new Uri("http://localhost:48174/");
                var server = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();
                try
                {
                    List<BIMVersion> versions = null;
                    AdWebServicesBase.GetInstance().LoggedIn = false;
                    // Signed out, the versions query gives Unauthorized.
                    Assert.Equal(QueryResult.Unauthorized, BIM360ExternalDataTypeServer.GetAllVersionsForCloudCoordinationModel("b.p1", ItemId, ref versions));
                    AdWebServicesBase.GetInstance().LoggedIn = true;
                    // An unknown item gives NotFound.
                    Assert.Equal(QueryResult.NotFound, BIM360ExternalDataTypeServer.GetAllVersionsForCloudCoordinationModel("b.p1", "urn:other", ref versions));
                    Assert.Equal(QueryResult.Succeeded, BIM360ExternalDataTypeServer.GetAllVersionsForCloudCoordinationModel("b.p1", ItemId, ref versions));
                    // DisplayVersion comes from each version's revisionDisplayLabel: 1 and 2.
                    Assert.Equal(new[] { 1, 2 }, versions.Select(v => v.DisplayVersion));

                    // The changed objects' hierarchy comes from the view's object tree, each object with its outside id.
                    var trees = server.ModelViewObjects.GetObjectHierarchy("b.p1", "US", ItemId, "2", "3D").Result;
                    var root = Assert.Single(trees).Root;
                    Assert.Equal("e-tower", root.Data.ExternalId);
                    Assert.Equal(new[] { "e-beam", "e-slab" }, root.Children.Select(c => c.Data.ExternalId));
                    // The slab's LmvId is its object id, 3.
                    Assert.Equal(3ul, root.Children[1].Data.LmvId);
                    // A version without derivatives has no objects.
                    Assert.Empty(server.ModelViewObjects.GetObjectHierarchy("b.p1", "US", ItemId, "1", "3D").Result);
                }
                finally
                {
                    AdWebServicesBase.GetInstance().LoggedIn = signedIn;
                }
            }

            // Viewer ids of the changed objects are found once the host is idle: modified ones in the newer version, deleted ones in the previous one.
            var link = new ExternalDataType(Guid.NewGuid(), BIM360ExternalDataTypeServer.Id, new Dictionary<string, string> { ["DataSource"] = "urn:diff-043" });
            var linkServer = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();
            // Beam 2 is collected from the newer version, and wall 9 from previous version "1".
            linkServer.CollectChangedObjectsIdsMapping(link.DataSource, new Dictionary<string, ulong> { ["e-beam"] = 2 }, "1", new Dictionary<string, ulong> { ["e-wall"] = 9 });
            // Collected ids are not searchable until they have been processed.
            Assert.Empty(linkServer.FindLmvIds(link, new[] { "e-beam" }));
            // The first call processes what was pending and returns true; the second finds nothing
            // left and returns false.
            Assert.True(linkServer.ProcessCollectedChangedObjectsIdsMapping());
            Assert.False(linkServer.ProcessCollectedChangedObjectsIdsMapping());
            Assert.Equal(2ul, linkServer.FindLmvIds(link, new[] { "e-beam", "e-wall" }).Single(p => p.Key == "e-beam").Value);
            // Given version "1", only the deleted wall is found.
            Assert.Equal(new[] { "e-wall" }, linkServer.FindLmvIds(link, new[] { "e-beam", "e-wall" }, "1").Keys);
        }

        [Fact]
        public void ThePreviousVersionsDerivativeFilesAreDownloadedForItsDeletedObjects()
        {
            // This is the derivative id whose files are downloaded.
            const string version = "dXJuOnR3LTE_dmVyc2lvbj0x";
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cloud043-" + Guid.NewGuid().ToString("N"))).FullName;
            var designData = $"modelderivative/v2/designdata/{version}/manifest";
            // The manifest reply goes into index.json because the manifest path also serves as the
            // folder for the derivative files below.
            CoordinationModelDBTests.Write(root, designData + "/index.json", new
            {
                urn = "urn:base",
                derivatives = new[] { new { outputType = "svf", children = new object[] { new { role = "resource", urn = "urn:base/out/a/0.pdb" },
                    new { role = "geometry", name = "3D", guid = "g-3d", children = new[] { new { role = "graphics", urn = "urn:base/out/a/0.svf" } } } } } },
            });
            // The view's svf is a package whose manifest lists its assets; embedded ones are not downloaded.
            var svf = new MemoryStream();
            // leaveOpen keeps the memory stream usable after the archive is disposed, and the
            // writer is disposed first, so the entry is complete before the archive is finished.
            using (var zip = new System.IO.Compression.ZipArchive(svf, System.IO.Compression.ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(zip.CreateEntry("manifest.json").Open()))
            {
                // 0.pf is downloaded, and the embed: asset is skipped.
                writer.Write(JsonConvert.SerializeObject(new { assets = new[] { new { URI = "0.pf" }, new { URI = "embed:/0.json" } } }));
            }
            // The derivative files are stored under their urn path inside the manifest folder.
            Directory.CreateDirectory(Path.Combine(root, designData, "urn:base/out/a"));
            File.WriteAllBytes(Path.Combine(root, designData, "urn:base/out/a/0.svf"), svf.ToArray());
            File.WriteAllText(Path.Combine(root, designData, "urn:base/out/a/0.pf"), "fragments");
            var target = Path.Combine(root, "download");
            using (var cloud = new ConfigServer(root, new Uri("http://localhost:48175/")))
            {
                cloud.Start();
                LightboxCore.ServiceEndpoint.Address = new Uri("http://localhost:48175/");
                var downloads = new Autodesk.LightboxUI.DerivativesMultithreadedDownloadManager();
                // A download into a folder that can't be made fails, and blocks none after it.
                var blocked = Path.Combine(root, "blocked");
                // A file at the target path means the folder can't be created there.
                File.WriteAllText(blocked, "");
                Assert.False(downloads.DownloadSvfAssetsAsync(blocked, version, "3D", "US").Result.Item1);
                // The result pairs a success flag with the path of the downloaded svf.
                var (downloaded, svfPath) = downloads.DownloadSvfAssetsAsync(target, version, "3D", "US").Result;
                Assert.True(downloaded);
                // The layout is target, then version, then the urn's path after urn:base, ending
                // in out/a/0.svf.
                Assert.Equal(Path.Combine(target, version, "out", "a", "0.svf"), svfPath);
                Assert.Equal("fragments", File.ReadAllText(Path.Combine(target, version, "out", "a", "0.pf")));
                // The manifest is saved next to the assets.
                Assert.True(File.Exists(Path.Combine(target, version, "manifest.json")));
                // A view the manifest lacks downloads nothing.
                Assert.False(new Autodesk.LightboxUI.DerivativesMultithreadedDownloadManager().DownloadSvfAssetsAsync(target, version, "Plan", "US").Result.Item1);
                // An asset the service doesn't have fails the download.
                File.Delete(Path.Combine(root, designData, "urn:base/out/a/0.pf"));
                // The retry uses a new target folder, "again".
                Assert.False(new Autodesk.LightboxUI.DerivativesMultithreadedDownloadManager().DownloadSvfAssetsAsync(Path.Combine(root, "again"), version, "3D", "US").Result.Item1);
            }

            // Its folder is kept for the item's version until the link server has drawn it.
            var server = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();
            // Nothing is cached for version 1 yet.
            Assert.Null(server.GetLocalPathToModelViewVersionFromCache(ItemId, "1"));
            server.AddLocalPathToModelViewVersionInCache(ItemId, "1", Path.Combine(target, version), root);
            server.AddLocalPathToModelViewVersionInCache(ItemId, "0", Path.GetTempPath(), root);
            Assert.Equal(Path.Combine(target, version), server.GetLocalPathToModelViewVersionFromCache(ItemId, "1"));
            // The entry added for version "0" is not returned.
            Assert.Null(server.GetLocalPathToModelViewVersionFromCache(ItemId, "0"));
            // The first call draws the cached svf and returns true; the second has nothing left
            // and returns false.
            Assert.True(server.CreateOrUpdateDrawingsForLocalSvfFiles());
            Assert.False(server.CreateOrUpdateDrawingsForLocalSvfFiles());
        }
    }
}

/*
 * Runs the P&ID modeler's host add-in inside a HostSession and checks its commands, updaters,
 * failures, settings storage, part mapping and project syncing through xUnit facts. Most facts
 * begin with StartWithPane, which clears the static state of the add-in and the modeler,
 * pre-registers the dockable pane under the modeler's id, and loads only this add-in's manifest.
 * Facts that need the plant cloud run inside SignedInToThePlantCloud, which serves the example
 * project and signs the shared single-sign-on instance in, then out again. Plant builds a small
 * model whose element ids MapSettings and Part refer to. The static state is shared between facts,
 * so each start clears it first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PnIdPart = Autodesk.ProcessPower.P360.Data.PnIdPart;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.ProcessPower.ProjectManagerUI;
using Host;
using Newtonsoft.Json.Linq;
using PnIDModeler;
using PnIDModeler.Models;
using PnIDModeler.ViewModels;
using RevitModelingHost;
using RevitModelingHost.RevitHelpers;
using RevitModelingHost.ViewModels;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The P&amp;ID modeler's host add-in (part 066). Mono has no WPF: its start registers the pane (a WPF page) first and stops
    /// there. So the start is also run as a host does whose session registered the pane already (the add-in skips it then):
    /// everything else registers, and the jobs run from there up to the pane's page or a dialog.
    /// </summary>
    public class RevitModelingHostTests
    {
        /// <summary>
        /// Used two ways: as the add-in name that TestHost.Start loads in the failing-start fact,
        /// and as the manifest file name that StartWithPane filters on.
        /// </summary>
        private const string Manifest = "RevitModelingHost";

        /// <summary>A pane registered under the modeler's id before the add-in starts, showing nothing.</summary>
        private sealed class RegisteredPane : IDockablePaneProvider
        {
            /// <summary>
            /// The pane is kept hidden and shows nothing. Its only role is to occupy the modeler's
            /// pane id, so the add-in finds the pane already registered and skips the WPF
            /// registration.
            /// </summary>
            public void SetupDockablePane(DockablePaneProviderData data) => data.VisibleByDefault = false;
        }

        /// <summary>
        /// Clears the statics before the session exists and registers the pane before the add-ins
        /// load. Loading first would let the add-in register the pane itself, and its start would
        /// stop there as in StartStopsAtThePanesPage. The caller owns and disposes the returned
        /// session.
        /// </summary>
        private static HostSession StartWithPane(StringWriter output)
        {
            // A new host process: the add-in's and the modeler's static state start empty (the host's application is taken when it is idle).
            GlobalInfo.s_uiApplication = null;
            ClientApp.ModelerViewModel = null;
            // Contexts are keyed by document hash code, so clearing them keeps contexts left by
            // earlier facts in this process from answering getPnIDModelerContext here.
            PnIdModelerContext.clearAllPnIDModelerContext();
            var session = new HostSession(output);
            // The display name and provider matter only for the registration itself. The id must
            // be DockableWindowUtils._Id so that the add-in's own check finds it taken.
            session.UIApplication.RegisterDockablePane(new DockablePaneId(DockableWindowUtils._Id), "P&ID", new RegisteredPane());
            // The filter compares the manifest's file name without its extension, so
            // "RevitModelingHost.addin" passes and every other manifest in the add-ins folder is
            // skipped.
            session.LoadAddIns(HostSession.AddInsFolder, m => Path.GetFileNameWithoutExtension(m.File) == Manifest);
            return session;
        }

        /// <summary>The plant cloud service stand-in serving the example project, and a host with the pane whose user is signed in.</summary>
        private static void SignedInToThePlantCloud(StringWriter output, Action<HostSession, PlantCloudService.PlantCloudServer, JObject> test)
        {
            // The example project is read from the examples folder beside the add-ins folder. The
            // same JObject goes to the server and to the test, so a test can query the rows the
            // server serves.
            var example = JObject.Parse(File.ReadAllText(Path.Combine(HostSession.AddInsFolder, "..", "examples", "pnid-project.json")));
            var sso = Autodesk.Revit.AdWebServicesBase.GetInstance();
            // The nested usings dispose the session before the server, and both are disposed after
            // the finally block has signed out.
            using (var server = new PlantCloudService.PlantCloudServer(example, new Uri("http://localhost:48095/")))
            using (var session = StartWithPane(output))
            {
                // The server is started after the session has started the add-in, and the token is
                // set before SignIn(true), so the signed-in instance already holds it when the
                // test runs.
                server.Start();
                sso.AccessToken = "token-1";
                sso.SignIn(true);
                try
                {
                    test(session, server, example);
                }
                finally
                {
                    // Signing out in finally keeps a failing test from leaving the shared sign-in
                    // instance signed in for later facts.
                    sso.SignIn(false);
                }
            }
        }

        /// <summary>
        /// Builds one element for TestHost.Model. The @ prefix lets the anonymous member be named
        /// after the keyword, so the JSON key is "class". Parameters default to an empty object,
        /// and a null category drops the key entirely. For example, Element(40, "Level", null,
        /// "Level 1") yields {id: 40, class: "Level", name: "Level 1", parameters: {}}.
        /// </summary>
        private static JObject Element(long id, string cls, string category, string name, object parameters = null)
        {
            var element = JObject.FromObject(new { id, @class = cls, category, name, parameters = parameters ?? new { } });
            if (category == null)
                element.Remove("category");
            return element;
        }

        /// <summary>A gate valve family with a type, a pipe type and a piping system type, a level and a placed valve.</summary>
        private static JObject Plant() => TestHost.Model(
            Element(10, "Family", "OST_PipeAccessory", "Gate Valve"),
            Element(11, "FamilySymbol", "OST_PipeAccessory", "GV 50", new { Family = "10", Mark = "" }),
            Element(30, "ElementType", "OST_PipeCurves", "Standard", new { Mark = "" }),
            Element(31, "ElementType", "OST_PipingSystem", "Hot Water"),
            Element(40, "Level", null, "Level 1"),
            Element(20, "FamilyInstance", "OST_PipeAccessory", "GV 50", new { TypeId = 11, Mark = "V-1" }));

        /// <summary>
        /// Wraps a PnIdPart row with the given id in a part view model on the given line.
        /// PnPClassName is set first and the extra properties are applied after it, so a later pair
        /// with the same name overwrites an earlier one, including the class. The remaining
        /// constructor arguments are fixed for every part built here.
        /// </summary>
        private static PartInfoViewModel Part(string id, string line, string pnidClass, PartRowType type, params (string, object)[] properties)
        {
            var row = new PnIdPart { Id = id };
            row.Properties["PnPClassName"] = pnidClass;
            foreach (var (name, value) in properties)
                row.Properties[name] = value;
            return new PartInfoViewModel(line, row, type, 0, PartInfoViewModel.PartEndType.Inline, false, false);
        }

        /// <summary>
        /// The action runs between Start and Commit. If it throws, Commit is skipped, the
        /// transaction is disposed uncommitted and the exception reaches the test.
        /// </summary>
        private static void InTransaction(Document doc, Action action)
        {
            using (var transaction = new Transaction(doc, "Test"))
            {
                transaction.Start();
                action();
                transaction.Commit();
            }
        }

        /// <summary>
        /// All four settings fields are written in one transaction. The values point at Plant's
        /// ids: GateValve to type 11, Pipe to pipe type 30, service HW to system type 31, and the
        /// P&amp;ID property Tag to the element parameter Mark.
        /// </summary>
        private static void MapSettings(Document doc) => InTransaction(doc, () =>
        {
            PnIDDataStorageUtils.SetSettingsData(doc, PnIDDataStorageUtils.PipeAccessoryMappingField, new Dictionary<string, string> { ["GateValve"] = "11" });
            PnIDDataStorageUtils.SetSettingsData(doc, PnIDDataStorageUtils.PipeMappingField, new Dictionary<string, string> { ["Pipe"] = "30" });
            PnIDDataStorageUtils.SetSettingsData(doc, PnIDDataStorageUtils.SystemMappingField, new Dictionary<string, string> { ["HW"] = "31" });
            PnIDDataStorageUtils.SetSettingsData(doc, PnIDDataStorageUtils.PropertyMappingField, new Dictionary<string, string> { ["Tag"] = "Mark" });
        });

        /// <summary>
        /// Without a pre-registered pane, the start fails at registering the pane. The modeler
        /// command is then left unbound, yet the manifest's own command entries are still loaded.
        /// </summary>
        [Fact]
        public void StartStopsAtThePanesPage()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, Manifest))
            {
                Assert.Contains("RevitModelingHost.RevitPnIDIteropRibbonPanel failed to start", output.ToString());
                Assert.Null(session.UIApplication.GetBinding(RevitCommandId.LookupCommandId("ID_MEP_PNID_MODELER")));
                Assert.Contains("add-in ExportDockableMainPageXml: command RevitModelingHost.ExportDockableMainPageXml", output.ToString());
            }
        }

        /// <summary>
        /// Checks everything the start registers while the session lives, then checks that
        /// disposing the session unregisters the pipe updater.
        /// </summary>
        [Fact]
        public void StartRegistersCommandsUpdatersAndFailuresThenShutdownRemovesThem()
        {
            var output = new StringWriter();
            // Declared outside the using so that the updater id can still be checked after the
            // session has shut the add-in down.
            UpdaterId pipes;
            using (var session = StartWithPane(output))
            {
                var text = output.ToString();
                Assert.Contains("RevitPnIDIteropRibbonPanel started, Succeeded", text);
                foreach (var command in new[] { "ID_MEP_PNID_MODELER", "ID_MEP_PNID_SETTINGS", "ID_DEBUG_EXPORT_PNID_VIEWER" })
                    Assert.Contains("binds command " + command, text);
                // A new updater built with the same active add-in id produces the id of the one
                // the add-in registered, which is what the registry lookup needs.
                pipes = new PipePropertyUpdater(session.UIControlledApplication.ActiveAddInId).GetUpdaterId();
                Assert.True(UpdaterRegistry.IsUpdaterRegistered(pipes));
                Assert.True(UpdaterRegistry.IsUpdaterRegistered(new AccessoryAndEquipmentPropertyUpdater(session.UIControlledApplication.ActiveAddInId).GetUpdaterId()));
                Assert.Equal(FailureSeverity.Warning, FailureDefinition.Find(GlobalInfo.SchemaLostWarningId).Severity);
                Assert.NotNull(FailureDefinition.Find(GlobalInfo.MiniWarningId));
                Assert.IsType<RevitHostApp>(ClientApp.HostApp);
            }
            // Runs after disposal, which shuts the add-in down, so the same id must now be
            // unregistered.
            Assert.False(UpdaterRegistry.IsUpdaterRegistered(pipes));
        }

        /// <summary>The host's entitlement server of a test: entitled or not.</summary>
        private sealed class Entitlement : Autodesk.Revit.DB.ExternalService.IEntitlementExternalServer
        {
            private readonly bool m_entitled;
            public Entitlement(bool entitled) => m_entitled = entitled;
            public Guid GetServerId() => new Guid("0660C0DE-0000-4000-8000-000000000066");
            public Autodesk.Revit.DB.ExternalService.ExternalServiceId GetServiceId() => Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.EntitlementExternalService;
            public string GetName() => "Test entitlement";
            public string GetVendorId() => "TEST";
            public string GetDescription() => GetName();
            public bool HasCloudModelEntitlement(bool allowThrow) => m_entitled;
            public bool HasWorksharedCloudModelEntitlement(bool allowThrow) => m_entitled;
        }

        [Fact]
        public void ModelerCommandNeedsASignInAndTheEntitlement()
        {
            var output = new StringWriter();
            var sso = Autodesk.Revit.AdWebServicesBase.GetInstance();
            // The sign-in instance is shared across facts, so the fact signs it out first to start
            // from a known state.
            sso.SignIn(false);
            try
            {
                using (var session = StartWithPane(output))
                {
                    var doc = session.Open(Plant()).Document;
                    // Signed out, the sign-in dialog is answered as cancelled: the document opens no project.
                    Assert.Equal("executed", session.Run("ID_MEP_PNID_MODELER"));
                    Assert.Null(PnIdModelerContext.getPnIDModelerContext(doc.GetHashCode()));
                    // Signed in without the entitlement, the pane's welcome page (WPF) is all it shows.
                    sso.SignIn(true);
                    // Once signed in, the missing entitlement makes the command fail, and the
                    // journal line names the reason.
                    Assert.StartsWith("failed:", session.Run("ID_MEP_PNID_MODELER"));
                    Assert.Contains("PnIDModeler PnIdModelerCommandExecute: no entitlement", output.ToString());
                    Assert.Null(PnIdModelerContext.getPnIDModelerContext(doc.GetHashCode()));
                    // Entitled, the document gets its modeler context and the pane its page.
                    Autodesk.Revit.DB.EntitlementExternalServiceUtils.RegisterEntitlementExternalServer(new Entitlement(true));
                    Assert.StartsWith("failed:", session.Run("ID_MEP_PNID_MODELER"));
                    Assert.NotNull(PnIdModelerContext.getPnIDModelerContext(doc.GetHashCode()));
                    // The viewer export needs the pane's viewer page.
                    Assert.Equal("disabled", session.Run("ID_DEBUG_EXPORT_PNID_VIEWER"));
                }
            }
            finally
            {
                sso.SignIn(false);
            }
        }

        /// <summary>
        /// The settings window is WPF, so the command fails while loading it. The rest of the fact
        /// drives the dialog's view model directly, as the window would.
        /// </summary>
        [Fact]
        public void SettingsCommandRunsUpToItsWindowAndSavesWhatTheDialogHolds()
        {
            var output = new StringWriter();
            using (var session = StartWithPane(output))
            {
                var doc = session.Open(Plant()).Document;
                var outcome = session.Run("ID_MEP_PNID_SETTINGS");
                // The failed outcome names the WPF assembly. The session output is appended to the
                // assertion message so a different failure shows the journal.
                Assert.True(outcome.Contains("PresentationFramework"), outcome + output);
                // The dialog's view model, as its OK saves it.
                var dialog = new SettingsDialogViewModel(doc);
                var accessories = dialog.ObjectMapping.Tabs.Single(t => t.Type == TabbedObjectMappingViewModel.MappingType.ePipeAccessory);
                accessories.ObjectMappings.Add(new ObjectMapping { PnIDTableId = "GateValve", PnIDDisplayName = "Gate Valve", FamilyTypeId = new ElementId(11) });
                // Reducer gets no FamilyTypeId, which makes it an unmapped row for the filters
                // below.
                accessories.ObjectMappings.Add(new ObjectMapping { PnIDTableId = "Reducer", PnIDDisplayName = "Reducer" });
                dialog.SystemMappings.Add(new SystemMapping { PnIDServiceFullName = "HW", PipingSystemTypeId = new ElementId(31) });
                // Saving writes to the model, and reopening the saved file proves the mappings
                // persist beyond the in-memory document.
                dialog.Save(doc);
                var saved = session.Save();
                doc = session.Open(saved).Document;
                // Single() shows that only one accessory mapping is read back, the one with a
                // type, while both rows stay in the dialog's list.
                Assert.Equal(new ElementId(11), SettingsDialogViewModel.getObjectMappingData(doc, TabbedObjectMappingViewModel.MappingType.ePipeAccessory).Single().FamilyTypeId);
                Assert.Equal("HW", SettingsDialogViewModel.getSystemMappingData(doc).Single().PnIDServiceFullName);
                // The filters narrow the rows.
                accessories.FiteringType = TabbedObjectMappingViewModel.FilterType.NotMapped;
                Assert.Equal("Reducer", accessories.CurrentObjectMapping.Single().PnIDTableId);
                accessories.FiteringType = TabbedObjectMappingViewModel.FilterType.Volve;
                Assert.Equal("GateValve", accessories.CurrentObjectMapping.Single().PnIDTableId);
                accessories.FiteringType = TabbedObjectMappingViewModel.FilterType.FittingReducer;
                Assert.Equal("Reducer", accessories.CurrentObjectMapping.Single().PnIDTableId);
                dialog.UpdateContentScreen(SettingsDialogViewModel.SettingsMappingType.eObjectMapping);
                Assert.Same(dialog.ObjectMapping, dialog.CurrentContent);
                // The command is reported "disabled" for a family document.
                doc.IsFamilyDocument = true;
                Assert.Equal("disabled", session.Run("ID_MEP_PNID_SETTINGS"));
            }
        }

        /// <summary>
        /// The source maps class names to element ids. The target holds the same family, type and
        /// pipe type names under ids 50, 51 and 52, so the copy must translate each mapping by
        /// name.
        /// </summary>
        [Fact]
        public void TransferProjectStandardsCopiesTheSettingsByTypeName()
        {
            var output = new StringWriter();
            using (var session = StartWithPane(output))
            {
                var source = session.Open(Plant()).Document;
                MapSettings(source);
                // The target has the valve type and the pipe type under other ids, and no piping system type.
                var target = ModelFile.Open(TestHost.Model(
                    Element(50, "Family", "OST_PipeAccessory", "Gate Valve"),
                    Element(51, "FamilySymbol", "OST_PipeAccessory", "GV 50", new { Family = "50" }),
                    Element(52, "ElementType", "OST_PipeCurves", "Standard")), session.Application).Document;
                // The call only offers the settings as one named item. The copy itself runs later
                // as an external event, which is why the fact idles before reading the target.
                var transferred = session.UIApplication.TransferProjectStandards(source, target);
                Assert.Equal("P&ID Modeler Settings", transferred.Values.Single());
                session.Idle();
                Assert.Contains("ran external event TransferPnIDSettingsEventHandler", output.ToString());
                Assert.Equal("51", PnIDDataStorageUtils.GetSettingsData(target, PnIDDataStorageUtils.PipeAccessoryMappingField)["GateValve"]);
                Assert.Equal("52", PnIDDataStorageUtils.GetSettingsData(target, PnIDDataStorageUtils.PipeMappingField)["Pipe"]);
                // The target has no "Hot Water" piping system type, so HW finds no match and the
                // system mapping comes out empty instead of carrying id 31 over.
                Assert.Empty(PnIDDataStorageUtils.GetSettingsData(target, PnIDDataStorageUtils.SystemMappingField));
                // The property mapping names parameters rather than elements, so it is copied
                // unchanged.
                Assert.Equal("Mark", PnIDDataStorageUtils.GetSettingsData(target, PnIDDataStorageUtils.PropertyMappingField)["Tag"]);
                // A document without settings offers nothing.
                Assert.Empty(session.UIApplication.TransferProjectStandards(ModelFile.Open(TestHost.Model(), session.Application).Document, source));
            }
        }

        [Fact]
        public void DeletingAMappedElementDropsItFromTheMappingWithAWarning()
        {
            using (var session = StartWithPane(new StringWriter()))
            {
                var doc = session.Open(Plant()).Document;
                var valve = Part("P1", "L1", "GateValve", PartRowType.InlineAssets);
                // The helper maps parts of this document against its instance mapping data.
                var helper = new PnIdMappingHelper(doc, new DocumentInstancemappingData(doc));
                // Maps valve part P1 on line L1 to placed valve 20.
                Assert.True(helper.MapPart(valve, new List<ElementId> { new ElementId(20) }));
                InTransaction(doc, () => doc.Delete(new ElementId(20)));
                // Once element 20 is deleted, the part maps nothing. The ignored flag is not
                // checked here.
                Assert.Empty(helper.MappedElements(valve, out bool ignored));
                // The storage for line L1 also loses the entry, so the deletion reaches the stored
                // model data and not only the helper.
                Assert.Empty(PnIDDataStorageUtils.ReadInstanceMapping(doc, PnIDDataStorageUtils.getAllIntanceMappingDataStorages(doc)["L1"]).Mapping);
                // Exactly one failure is posted, and it is the schema-lost warning registered at
                // start.
                Assert.Equal(GlobalInfo.SchemaLostWarningId, doc.PostedFailures.Single().GetFailureDefinitionId());
                // Deleting an element that maps nothing posts nothing.
                InTransaction(doc, () => doc.Delete(new ElementId(40)));
                Assert.Single(doc.PostedFailures);
            }
        }

        [Fact]
        public void PartsArePlacedMappedIgnoredAndClearedWithTheirStatus()
        {
            using (var session = StartWithPane(new StringWriter()))
            {
                var doc = session.Open(Plant()).Document;
                // The add-in takes the host's application when the host is idle. ClientApp.HostApp
                // is used below, so the session idles first.
                session.Idle();
                MapSettings(doc);
                // The pane's calls to the host application.
                var host = ClientApp.HostApp;
                var valve = Part("P1", "L1", "GateValve", PartRowType.InlineAssets, ("Tag", "V-7"));
                Assert.Equal(PartStatus.NotMapped, host.GetPartStatus(valve));
                // Placing selects the new element, which the next line reads. The accessory
                // mapping supplies type 11, and the Tag to Mark property mapping copies "V-7" into
                // Mark.
                host.PlacePart(valve);
                var placed = doc.GetElement(session.ActiveUIDocument.Selection.GetElementIds().Single());
                Assert.Equal("V-7", placed.LookupParameter("Mark").AsString());
                Assert.Equal(11, placed.GetTypeId().Value);
                Assert.Equal(PartStatus.Mapped, host.GetPartStatus(valve));
                // The element's parameter no longer matches the part's tag.
                InTransaction(doc, () => placed.LookupParameter("Mark").Set("V-8"));
                Assert.Equal(PartStatus.MappedWithIssues, host.GetPartStatus(valve));
                Assert.True(host.GetPartMatchStatus(valve).Single(m => m.PnIDPropertyName == "Tag").PropertyMismatch);
                // Ignoring overrides the mapped status, and ClearMap then returns the part to
                // NotMapped.
                host.IgnorePart(valve, true);
                Assert.Equal(PartStatus.Ignore, host.GetPartStatus(valve));
                host.ClearMap(valve);
                Assert.Equal(PartStatus.NotMapped, host.GetPartStatus(valve));
                // A pipe takes its service's system type; a class mapped to no type is refused.
                var pipeLine = Part("L1", "L1", "Pipe", PartRowType.PipeLines, ("Service", "HW"));
                // Service "HW" resolves through the system mapping to piping system type 31, which
                // the new pipe carries as SystemTypeId.
                host.PlacePart(pipeLine, 1);
                var pipe = doc.GetElement(session.ActiveUIDocument.Selection.GetElementIds().Single());
                Assert.Equal(31L, Convert.ToInt64(pipe.LookupParameter("SystemTypeId").AsValueString()));
                // CheckValve has no accessory mapping, so placing it adds no element and the count
                // stays the same.
                var elements = doc.AllElements.Count();
                host.PlacePart(Part("P2", "L1", "CheckValve", PartRowType.InlineAssets));
                Assert.Equal(elements, doc.AllElements.Count());
                // Mapped to the selection, an element of another type than the class's: the part has issues.
                host.MapPart(valve);
                Assert.True(host.GetPartMatchStatus(valve).Single(m => m.PnIDPropertyName == "PnPClassName").PropertyMismatch);
                Assert.Equal(PartStatus.MappedWithIssues, host.GetPartStatus(valve));
            }
        }

        [Fact]
        public void ProjectLinkAndMappingStoragesAreKeptInTheModel()
        {
            var output = new StringWriter();
            using (var session = StartWithPane(output))
            {
                var doc = session.Open(Plant()).Document;
                MapSettings(doc);
                // After a project sync, the worker sets up a storage a line and end part, from the API context.
                var raise = typeof(GlobalInfo).Assembly.GetType("RevitModelingHost.SyncPnIDProjectEventHandler").GetMethod("raiseNewEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                // The handler works for a document that has a modeler context, so one is created
                // before the event is raised.
                PnIdModelerContext.createPnIDModelerContext(doc.GetHashCode());
                raise.Invoke(null, new object[] { doc.GetHashCode(), new HashSet<string> { "L1", "L2" }, new HashSet<string> { "T-1" } });
                // The storages are created by the external event, which runs only when the session
                // idles.
                session.Idle();
                Assert.Contains("ran external event PnIDExternalEventHandlerManager", output.ToString());
                // One storage per line and per end part, keyed by id: L1, L2 and T-1.
                Assert.Equal(new[] { "L1", "L2", "T-1" }, PnIDDataStorageUtils.getAllIntanceMappingDataStorages(doc).Keys.OrderBy(k => k));
                // A sync without lines drops the document's context.
                raise.Invoke(null, new object[] { doc.GetHashCode(), new HashSet<string>(), new HashSet<string>() });
                session.Idle();
                Assert.Null(PnIdModelerContext.getPnIDModelerContext(doc.GetHashCode()));
                InTransaction(doc, () =>
                {
                    // The storages are set up before the project link is written, in the same
                    // transaction, so the reopened model carries region "US" and project "PRJ-1".
                    PnIDDataStorageUtils.SetupDataStoragesOnDocumentOpened(doc);
                    PnIDDataStorageUtils.SetAssociatedProjectInfoData(doc, "US", "PRJ-1", "Plant One", "");
                });
                // Reopened, the linked document opens its project only for an entitled user (the host's entitlement server has none).
                doc = session.Open(session.Save()).Document;
                System.Threading.Thread.Sleep(200);
                session.Idle();
                Assert.Null(PnIdModelerContext.getPnIDModelerContext(doc.GetHashCode()));
                Assert.Equal("PRJ-1", PnIDDataStorageUtils.GetAssociatedProjectIdData(doc));
                Assert.Equal("US", PnIDDataStorageUtils.GetAssociatedProjectRegion(doc));
                // For an entitled user it opens its project while the host opens it (up to the pane's page, which Mono can't load).
                Autodesk.Revit.DB.EntitlementExternalServiceUtils.RegisterEntitlementExternalServer(new Entitlement(true));
                // ResetEntitlement follows the server registration so the host application checks
                // the entitlement again before the next open.
                ClientApp.HostApp.ResetEntitlement();
                // The open throws while loading the pane's WPF page. The context assertion below
                // shows it was created before that point, and the reopened document is already
                // active.
                Assert.Contains("PresentationFramework", Assert.ThrowsAny<Exception>(() => session.Open(session.Save())).Message);
                doc = session.ActiveUIDocument.Document;
                Assert.NotNull(PnIdModelerContext.getPnIDModelerContext(doc.GetHashCode()));
                // Linking another project drops the link and the instance mapping; the settings stay when kept.
                InTransaction(doc, () => PnIDDataStorageUtils.ClearDataStoragesOnPnIdProjectChanged(doc, true));
                Assert.Null(PnIDDataStorageUtils.GetAssociatedProjectIdData(doc));
                Assert.Empty(PnIDDataStorageUtils.getAllIntanceMappingDataStorages(doc));
                Assert.Single(PnIDDataStorageUtils.GetSettingsData(doc, PnIDDataStorageUtils.PipeAccessoryMappingField));
                InTransaction(doc, () => PnIDDataStorageUtils.ClearDataStoragesOnPnIdProjectChanged(doc, false));
                Assert.Empty(PnIDDataStorageUtils.GetSettingsData(doc, PnIDDataStorageUtils.PipeAccessoryMappingField));
            }
        }

        /// <summary>
        /// The context exists with no selected project. Writing settings raises DocumentChanged,
        /// and the add-in's handler must not fail on a context without a project.
        /// </summary>
        [Fact]
        public void SettingsChangedBeforeAProjectIsOpenedFailNoHandler()
        {
            var output = new StringWriter();
            using (var session = StartWithPane(output))
            {
                var doc = session.Open(Plant()).Document;
                // The modeler's context stands, with no project opened yet.
                PnIdModelerContext.createPnIDModelerContext(doc.GetHashCode());
                MapSettings(doc);
                Assert.DoesNotContain("DocumentChanged handler failed", output.ToString());
            }
        }

        [Fact]
        public void ALinkedCloudProjectsPartStatusFollowsTheModel()
        {
            SignedInToThePlantCloud(new StringWriter(), (session, server, example) =>
            {
                var doc = session.Open(Plant()).Document;
                session.Idle();
                Autodesk.Revit.DB.EntitlementExternalServiceUtils.RegisterEntitlementExternalServer(new Entitlement(true));
                // Opens region "US", project "prj-1" from the served example.
                var project = P360OpenProjectDialogViewModel.OpenPnIdProject("US", "prj-1", true);
                var context = PnIdModelerContext.createPnIDModelerContext(doc.GetHashCode());
                // Linking lists the project's drawings with their thumbnails (WPF images): under Mono its transaction rolls back.
                var thrown = Assert.ThrowsAny<Exception>(() => GlobalInfo.changeAssociatedPnIdProject(doc, project, false));
                Assert.Contains("PresentationCore", thrown.Message);
                Assert.Null(PnIDDataStorageUtils.GetAssociatedProjectIdData(doc));
                InTransaction(doc, () =>
                {
                    PnIDDataStorageUtils.SetupDataStoragesOnDocumentOpened(doc);
                    PnIDDataStorageUtils.SetAssociatedProjectInfoData(doc, "US", project.Id, project.Name, "");
                });
                // The first drawing's line group, as the pane loads it.
                var line = context.createLineInfoListCache("US", new PnIDKey("prj-1", "1")).Single();
                context.createPartListCache("US", new PnIDKey("prj-1", "1", line.LineId));
                var parts = context.getAllPartsByProject(PnIDKey.NewProjectIdKey("prj-1"));

                // A valve mapped to the placed valve: its tag differs from the element's mark until the model is edited.
                var valve = parts.First(p => p.PartTag == "V-101");
                InTransaction(doc, () =>
                {
                    // The accessory mapping is keyed by the part's own type name, so this part's
                    // class maps to valve type 11.
                    PnIDDataStorageUtils.SetSettingsData(doc, PnIDDataStorageUtils.PipeAccessoryMappingField, new Dictionary<string, string> { [valve.PartType] = "11" });
                    PnIDDataStorageUtils.SetSettingsData(doc, PnIDDataStorageUtils.PropertyMappingField, new Dictionary<string, string> { ["Tag"] = "Mark" });
                });
                // Valve 20's Mark is "V-1" and the part's tag is "V-101". Mapping to the selected
                // valve therefore starts as MappedWithIssues.
                session.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { new ElementId(20) });
                ClientApp.HostApp.MapPart(valve);
                Assert.Equal(PartStatus.MappedWithIssues, valve.MappingStatus);
                // The host is idle between the user's actions (the mapping read again from the model).
                session.Idle();
                // With Mark set to V-101, tag and Mark agree, so the status becomes Mapped.
                // Deleting the element afterwards drops it to NotMapped.
                InTransaction(doc, () => doc.GetElement(new ElementId(20)).LookupParameter("Mark").Set("V-101"));
                Assert.Equal(PartStatus.Mapped, valve.MappingStatus);
                session.Idle();
                InTransaction(doc, () => doc.Delete(new ElementId(20)));
                Assert.Equal(PartStatus.NotMapped, valve.MappingStatus);
            });
        }

        [Fact]
        public void SynchronizingWithCentralIsCancelledWhileTheProjectLoads()
        {
            SignedInToThePlantCloud(new StringWriter(), (session, server, example) =>
            {
                var doc = session.Open(Plant()).Document;
                // Only a workshared document syncs with central, and the syncer's cancel applies
                // to that sync.
                doc.IsWorkshared = true;
                var context = PnIdModelerContext.createPnIDModelerContext(doc.GetHashCode());
                context.SelectedProject = P360OpenProjectDialogViewModel.OpenPnIdProject("US", "prj-1", true);
                // The cloud service answers nothing while its data is held: the project is loading.
                lock (server.Data)
                {
                    PnIdProjectSyncer.startSyncer(doc);
                    Assert.True(PnIdProjectSyncer.isSyncing(doc));
                    Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() => doc.SynchronizeWithCentral(new TransactWithCentralOptions(), new SynchronizeWithCentralOptions()));
                }
                // After the lock is released, the loop waits at most 200 × 50 ms = 10 s for the
                // syncer to finish before asserting that it has stopped.
                for (int wait = 0; PnIdProjectSyncer.isSyncing(doc) && wait < 200; wait++)
                    System.Threading.Thread.Sleep(50);
                Assert.False(PnIdProjectSyncer.isSyncing(doc));
            });
        }

        [Fact]
        public void ASyncThatBringsAnotherProjectLinkOpensThatProject()
        {
            SignedInToThePlantCloud(new StringWriter(), (session, server, example) =>
            {
                var doc = session.Open(Plant()).Document;
                doc.IsWorkshared = true;
                // A unique temporary path, so the sync has a file to write. The finally block
                // deletes it.
                doc.PathName = Path.Combine(Path.GetTempPath(), "pnid-sync-" + Guid.NewGuid().ToString("N") + ".json");
                try
                {
                    // The link is the one before the sync: no project is opened.
                    doc.SynchronizeWithCentral(new TransactWithCentralOptions(), new SynchronizeWithCentralOptions());
                    // The central model's link to the cloud project reaches the model during the sync, after the add-in recorded it had none.
                    session.Application.DocumentSynchronizingWithCentral += (s, e) => InTransaction(doc, () =>
                    {
                        PnIDDataStorageUtils.SetupDataStoragesOnDocumentOpened(doc);
                        PnIDDataStorageUtils.SetAssociatedProjectInfoData(doc, "US", "prj-1", "Water Treatment Plant", "");
                    });
                    // Mono has no WPF: opening the project (which ends at the pane's page) can't load its types.
                    var thrown = Assert.ThrowsAny<Exception>(() => doc.SynchronizeWithCentral(new TransactWithCentralOptions(), new SynchronizeWithCentralOptions()));
                    // The stack trace shows that the project was opened from the add-in's
                    // after-sync handler.
                    Assert.Contains("GlobalInfo.application_DocumentSyncedWithCenter", thrown.StackTrace);
                }
                finally
                {
                    File.Delete(doc.PathName);
                }
            });
        }

        [Fact]
        public void ReloadingAMappedFamilyRemapsItsClass()
        {
            using (var session = StartWithPane(new StringWriter()))
            {
                var doc = session.Open(Plant()).Document;
                MapSettings(doc);
                // The reload replaces the family and its type under new ids.
                session.Application.RaiseFamilyLoadingIntoDocument(doc, "Gate Valve");
                InTransaction(doc, () =>
                {
                    // The new family and type keep the old names "Gate Valve" and "GV 50" under
                    // ids 60 and 61. The old type 11 and family 10 are deleted, which the mapping
                    // pointed to.
                    var family = new Family(doc) { Name = "Gate Valve" };
                    doc.AddElement(family, 60);
                    var type = new FamilySymbol(doc) { Name = "GV 50" };
                    doc.AddElement(type, 61);
                    type.Family = family;
                    doc.Delete(new List<ElementId> { new ElementId(11), new ElementId(10) });
                });
                session.Application.RaiseFamilyLoadedIntoDocument(doc, "Gate Valve", new ElementId(10), new ElementId(60));
                // GateValve's mapping moves from 11 to 61, the new type with the same name.
                Assert.Equal("61", PnIDDataStorageUtils.GetSettingsData(doc, PnIDDataStorageUtils.PipeAccessoryMappingField)["GateValve"]);
            }
        }

        [Fact]
        public void SigningOutDropsTheLoadedProjects()
        {
            using (var session = StartWithPane(new StringWriter()))
            {
                var doc = session.Open(Plant()).Document;
                PnIdModelerContext.createPnIDModelerContext(doc.GetHashCode());
                // The sign-in instance is shared, and signing it out drops the loaded projects,
                // taking this document's context with them.
                Autodesk.Revit.AdWebServicesBase.GetInstance().SignIn(false);
                Assert.Null(PnIdModelerContext.getPnIDModelerContext(doc.GetHashCode()));
            }
        }

        [Fact]
        public void ExportCommandsRunUpToThePanesPage()
        {
            using (var session = StartWithPane(new StringWriter()))
            {
                session.Open(Plant());
                // Each of the three export commands ends at the pane's page and reports failure.
                foreach (var command in new[] { "ExportDockableMainPageXml", "ExportDockableMainPageImage", "ExportLMVImage" })
                    Assert.StartsWith("failed:", session.Run(command));
            }
        }

        [Fact]
        public void ASyncedProjectsLinesAndEndPartsGetTheirStorages()
        {
            var output = new StringWriter();
            SignedInToThePlantCloud(output, (session, server, example) =>
            {
                var doc = session.Open(Plant()).Document;
                session.Idle();
                var context = PnIdModelerContext.createPnIDModelerContext(doc.GetHashCode());
                context.SelectedProject = P360OpenProjectDialogViewModel.OpenPnIdProject("US", "prj-1", true);
                InTransaction(doc, () =>
                {
                    PnIDDataStorageUtils.SetupDataStoragesOnDocumentOpened(doc);
                    PnIDDataStorageUtils.SetAssociatedProjectInfoData(doc, "US", "prj-1", context.SelectedProject.Name, "");
                });
                // Under Mono the drawing list's request stops at the thumbnails (WPF): the syncer's error goes to the journal.
                PnIdProjectSyncer.startSyncer(doc);
                for (int wait = 0; PnIdProjectSyncer.isSyncing(doc) && wait < 200; wait++)
                    System.Threading.Thread.Sleep(50);
                Assert.Contains("PnIdProjectSyncer: Could not load file or assembly 'PresentationCore", output.ToString());
                // The project's two drawings, as the pane's drawing selection lists them.
                var rows = example.SelectTokens("$.Projects[0].DataSets[0].Tables[?(@.Id == 'PnPDrawings')].Rows[?(@.PnPType == 'DWG')]");
                // Each row's JSON is copied into a Row with its id and every property, as a
                // drawing list would hold it.
                var drawings = new System.Collections.ObjectModel.ObservableCollection<DrawingInfoViewModel>(rows.Select(row =>
                    new DrawingInfoViewModel(new Autodesk.ProcessPower.P360.Data.Row { Id = (string)row["Id"], Properties = row.ToObject<Dictionary<string, object>>() })));
                // Caching the drawings under the project key lets the second sync run without the
                // thumbnail request that failed before.
                context.cacheDrawingInfoList(drawings, PnIDKey.NewProjectIdKey("prj-1"));
                PnIdProjectSyncer.startSyncer(doc);
                for (int wait = 0; PnIdProjectSyncer.isSyncing(doc) && wait < 200; wait++)
                    System.Threading.Thread.Sleep(50);
                session.Idle();
                // The worker sets up a storage for each drawing's line and each non-pipe start or end part of the project.
                Assert.Equal(new[] { "100", "110", "300", "305", "306", "308" }, PnIDDataStorageUtils.getAllIntanceMappingDataStorages(doc).Keys.OrderBy(k => k));
                Assert.DoesNotContain("DocumentChanged handler failed", output.ToString());
            });
        }
    }
}

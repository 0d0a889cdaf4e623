/*
 * Drives the steel connection add-ins through a fresh host session per fact and checks what they
 * register, how they react to selections, commands and host events, and what their hole definition
 * model writes back. Start resets the process-wide steel services through reflection before it
 * loads the two manifests, so each fact begins without services from an earlier one.
 * OpenBoltedPlates builds the shared model: an attached steel model, two plates on elements 10 and
 * 11, and a bolt pattern on element 12 whose parents are those plates. Steel reads the engine
 * object behind a host element through its external id, and HoleDefinitions builds the view model
 * the hole dialog would show.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AdvanceSteel.Contours;
using Autodesk.AdvanceSteel.DotNetRoots.Units;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.SteelConnectionsDB;
using Autodesk.SteelConnectionsUI;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each fact disposes its session at the end, which runs the add-ins' shutdown; the shutdown
    /// fact depends on this to find the bindings gone.
    /// </summary>
    public class SteelConnectionsUITests
    {
        /// <summary>
        /// File names without extension of the manifests to load; TestHost.Start keeps only
        /// manifests whose file name matches one of these exactly.
        /// </summary>
        private static readonly string[] Manifests = { "Autodesk.SteelConnectionsDB", "Autodesk.SteelConnectionsUI" };

        /// <summary>
        /// One element entry for TestHost.Model: the id becomes the host ElementId used throughout
        /// these facts, and the name is "Steel" followed by the id, e.g. Steel10.
        /// </summary>
        private static JObject Proxy(long id, string category) => JObject.FromObject(new { id, @class = "SteelProxyElement", category, name = "Steel" + id });

        /// <summary>
        /// Closed axis-aligned rectangle in the XY plane starting at (x, 0); Rectangle(1, 2, 1)
        /// spans x 1 to 3 and y 0 to 1, so it overlaps Rectangle(0, 2, 1) on x 1 to 2.
        /// </summary>
        private static CurveLoop Rectangle(double x, double width, double height)
        {
            var corners = new[] { new XYZ(x, 0, 0), new XYZ(x + width, 0, 0), new XYZ(x + width, height, 0), new XYZ(x, height, 0) };
            var loop = new CurveLoop();
            // The modulo closes the loop: the fourth edge runs from corners[3] back to corners[0].
            for (int i = 0; i < 4; i++)
                loop.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
            return loop;
        }

        /// <summary>A session as a new host process (the steel services made anew), both steel add-ins started.</summary>
        private static Host.HostSession Start(StringWriter output)
        {
            // Sets the private static _has field of SteelDwgServices to a new instance made
            // through its non-public constructor, so services built in an earlier session of this
            // process aren't reused.
            typeof(SteelDwgServices).GetField("_has", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, Activator.CreateInstance(typeof(SteelDwgServices), true));
            // Console output goes into the same writer, so what the add-ins print lands in the
            // text the assertions search.
            Console.SetOut(output);
            return TestHost.Start(output, Manifests);
        }

        /// <summary>Two overlapping plates drawn on host elements 10 and 11, joined by a bolt pattern drawn on element 12.</summary>
        private static Document OpenBoltedPlates(Host.HostSession session, StringWriter output)
        {
            // These entries only create the host elements; the steel objects are attached to them
            // by the callback below.
            session.Open(TestHost.Model(Proxy(10, "OST_StructConnectionPlates"), Proxy(11, "OST_StructConnectionPlates"), Proxy(12, "OST_StructConnections")));
            var doc = session.UIApplication.ActiveUIDocument.Document;
            // Two classes share the SteelModelManager name, so both are written fully qualified;
            // this one is the host's, holding the callback the steel add-in registered.
            var callback = Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().Callback;
            // Each assertion carries the captured output as its message, so a failing step shows
            // what the add-ins printed.
            Assert.True(Autodesk.SteelConnectionsDB.SteelModelManager.Instance.CreateAttachedModel(doc), output.ToString());
            Assert.True(callback.CreateExternalElement(doc, new ElementId(10L), GeomObjectType.Plate, new[] { Rectangle(0, 2, 1) }, new Reference[0], XYZ.BasisZ, out _), output.ToString());
            Assert.True(callback.CreateExternalElement(doc, new ElementId(11L), GeomObjectType.Plate, new[] { Rectangle(1, 2, 1) }, new Reference[0], XYZ.BasisZ, out _), output.ToString());
            // References to the two plate host elements become the bolt pattern's parents, the
            // parts it joins.
            var parents = new[] { new Reference(doc.GetElement(new ElementId(10L))), new Reference(doc.GetElement(new ElementId(11L))) };
            // The pattern's rectangle, x 1.2 to 1.8 and y 0 to 0.5, lies inside the plates'
            // overlap of x 1 to 2.
            Assert.True(callback.CreateExternalElement(doc, new ElementId(12L), GeomObjectType.BoltPattern, new[] { Rectangle(1.2, 0.6, 0.5) }, parents, XYZ.BasisZ, out _), output.ToString());
            return doc;
        }

        /// <summary>
        /// Maps the host element id to the external id stored on it, then asks the engine for the
        /// object under that id; the as cast gives null when the object is not a T.
        /// </summary>
        private static T Steel<T>(Document doc, long id) where T : class =>
            Autodesk.SteelConnectionsDB.SteelModelManager.Instance.GetASObject(doc, SteelElementProperties.GetExternalId(doc, new ElementId(id))) as T;

        /// <summary>
        /// Start's registrations show only as lines printed to the captured output, so the checks
        /// search that text.
        /// </summary>
        [Fact]
        public void TheStartRegistersTheEditBlockTheAssemblyCommandAndTheThreeServersAndMapsTheModelsUnits()
        {
            var output = new StringWriter();
            using (var session = Start(output))
            {
                var text = output.ToString();
                Assert.Contains("binds command ID_IDENTIFY_STEEL_ASSEMBLIES", text);
                Assert.Contains("binds command ID_EDIT_PASTE_ALIGNED_SAME_PLACE", text);
                foreach (var server in new[] { "ModifyConnectionParametersServer to ModifyConnectionParametersService", "HoleDefinitionServer to HoleDefinitionService", "ModifyConnectionRangesServer to ModifyConnectionRangesService" })
                    Assert.Contains($"adds server {server} (active)", text);

                // The steel engine's units from the model's: millimetres to 0.1 give the engine's millimetres at its two-digit precision;
                // a spec the tables can't map (volume, general here) keeps the engine's default.
                var doc = session.Open(TestHost.Model()).Document;
                // Model length units are set to millimetres at 0.1 accuracy before the transform
                // reads them.
                doc.GetUnits().SetFormatOptions(SpecTypeId.Length, new FormatOptions(UnitTypeId.Millimeters) { Accuracy = 0.1 });
                var units = UnitsTransform.GetUnitsSet(doc);
                var length = units.GetUnit(Unit.eUnitType.kLength);
                Assert.Equal((int)Unit.eSystemUnits.kSystemUnitsSI_mm, length.UnitKey);
                Assert.Equal((int)Unit.eSystemRepresentation.kSystemReprSI_cm, length.ReprKey);
                Assert.Equal((int)Unit.eUnitsPrecision.kPrec2, length.PrecisionKey);
                Assert.Equal((int)Unit.eSystemUnits.kSystemUnitsSI_sm_cube_inch, units.GetUnit(Unit.eUnitType.kVolume).UnitKey);
                Assert.Equal((int)Unit.eUnitsPrecision.kPrec3, units.GetUnit(Unit.eUnitType.kVolume).PrecisionKey);
            }
        }

        /// <summary>
        /// Disposes the session by hand instead of with using, so the bindings can be read from the
        /// same UIApplication after shutdown.
        /// </summary>
        [Fact]
        public void TheShutdownRemovesTheEditCommandBindingsTheStartMade()
        {
            var session = Start(new StringWriter());
            // Three edit commands looked up by name; each must have a binding after Start and none
            // after Dispose.
            var ids = new[] { "ID_EDIT_COPY", "ID_OFFSET", "ID_EDIT_PASTE_ALIGNED_SAME_PLACE" }.Select(Autodesk.Revit.UI.RevitCommandId.LookupCommandId).ToList();
            Assert.All(ids, id => Assert.NotNull(session.UIApplication.GetBinding(id)));
            session.Dispose();
            Assert.All(ids, id => Assert.Null(session.UIApplication.GetBinding(id)));
        }

        [Fact]
        public void IdentifyingTheAssemblyOfASelectedBoltSelectsThePlatesItJoins()
        {
            var output = new StringWriter();
            using (var session = Start(output))
            {
                OpenBoltedPlates(session, output);
                session.ActiveUIDocument.Selection.SetElementIds(new[] { new ElementId(12L) });
                // With the bolt selected the command replaces the selection with the plates it
                // joins; the ids are sorted because their order is not part of the check.
                Assert.Equal("executed", session.Run("ID_IDENTIFY_STEEL_ASSEMBLIES"));
                Assert.Equal(new[] { 10L, 11L }, session.ActiveUIDocument.Selection.GetElementIds().Select(id => id.Value).OrderBy(v => v));
            }
        }

        [Fact]
        public void AnAssemblyIsIdentifiedOnlyForASelectionAndAPlateBringsThePlatesJoinedToIt()
        {
            var output = new StringWriter();
            using (var session = Start(output))
            {
                OpenBoltedPlates(session, output);
                // With nothing selected the command is disabled rather than run.
                Assert.Equal("disabled", session.Run("ID_IDENTIFY_STEEL_ASSEMBLIES"));
                session.ActiveUIDocument.Selection.SetElementIds(new[] { new ElementId(10L) });
                // With plate 10 selected, only plate 11 ends up selected: the plate joined to it
                // through the bolt, without the plate itself or the bolt.
                Assert.Equal("Succeeded", session.Run("SelectSteelAssembly"));
                Assert.Equal(new[] { 11L }, session.ActiveUIDocument.Selection.GetElementIds().Select(id => id.Value));
            }
        }

        [Fact]
        public void EditCommandsAreCancelledWhileTheSteelModelHasChangesToRunAndGoOnceTheyRan()
        {
            var output = new StringWriter();
            using (var session = Start(output))
            {
                var doc = OpenBoltedPlates(session, output);
                Assert.Equal("executed", session.Run("ID_EDIT_COPY"));
                var callback = Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().Callback;
                // Reports the deletion of the bolt's external element to the callback, leaving the
                // steel model with changes not yet run; while they are pending, copy and paste
                // come back not executed.
                callback.ElementsDeleted(doc, new[] { new ElementId(12L) }, new[] { SteelElementProperties.GetExternalId(doc, new ElementId(12L)) });
                Assert.Equal("not executed", session.Run("ID_EDIT_COPY"));
                Assert.Equal("not executed", session.Run("ID_EDIT_PASTE_ALIGNED"));
                // Running the fabrication data update, here with no element ids, ends the pending
                // state, after which paste runs again.
                callback.AddFabricationData(doc, new ElementId[0], true);
                Assert.Equal("executed", session.Run("ID_EDIT_PASTE_ALIGNED"));
            }
        }

        [Fact]
        public void IdlingGivesEachOpenDocumentItsSteelIdleWorkAndAnActivatedViewTellsTheEditors()
        {
            var output = new StringWriter();
            var idled = new System.Collections.Generic.List<Document>();
            var told = 0;
            // Handlers are kept in locals so the same delegates can be removed in finally; one
            // event is on a singleton and the other is static, so both would outlive this session.
            Autodesk.SteelConnectionsDB.SteelModelManager.OnIdle onIdle = idled.Add;
            SteelConnection.DocumentStatusChanged onStatus = e => told++;
            Autodesk.SteelConnectionsDB.SteelModelManager.Instance.Idle += onIdle;
            SteelConnection.DocStatusChanged += onStatus;
            try
            {
                using (var session = Start(output))
                {
                    var doc = OpenBoltedPlates(session, output);
                    // Cleared after opening so only documents idled by the session.Idle call below
                    // are checked.
                    idled.Clear();
                    session.Idle();
                    Assert.Contains(doc, idled);
                    told = 0;
                    // Activating the document's view raises the status event exactly once.
                    session.UIApplication.RaiseViewActivated(null, doc.ActiveView);
                    Assert.Equal(1, told);
                    Assert.DoesNotContain("Idling handler failed", output.ToString());
                }
            }
            finally
            {
                Autodesk.SteelConnectionsDB.SteelModelManager.Instance.Idle -= onIdle;
                SteelConnection.DocStatusChanged -= onStatus;
            }
        }

        [Fact]
        public void TheHostsSteelToolsHandTheSelectedObjectToTheServersUpToTheirWindows()
        {
            var output = new StringWriter();
            using (var session = Start(output))
            {
                var doc = OpenBoltedPlates(session, output);
                // The bolt's external id, the identifier each server is shown receiving in the
                // host's hand-off line.
                var bolt = SteelElementProperties.GetExternalId(doc, new ElementId(12L));
                session.ActiveUIDocument.Selection.SetElementIds(new[] { new ElementId(12L) });
                // The ranges server finds no structural connection behind a bolt and shows nothing.
                Assert.Equal("handled", session.Run("STEEL_CONNECTION_RANGES"));
                // Mono has no WPF: the hole dialog and the modeless joint dialog stop the run (followed below and through the code).
                Assert.StartsWith("failed", session.Run("STEEL_HOLE_DEFINITION"));
                Assert.StartsWith("failed", session.Run("STEEL_CONNECTION_PARAMETERS"));
                // All three servers received the selected bolt even though two runs failed, so the
                // hand-off comes before any window opens.
                foreach (var server in new[] { "ModifyConnectionRangesServer", "HoleDefinitionServer", "ModifyConnectionParametersServer" })
                    Assert.Contains($"host: hands steel object {bolt} to {server}", output.ToString());
            }
        }

        /// <summary>What the hole definition server shows before its window: one row a part the bolt pattern joins.</summary>
        private static HoleDefinitionDataUI HoleDefinitions(Document doc, ScrewBoltPattern bolt) =>
            new HoleDefinitionDataUI(doc, UnitsTransform.GetUnitsSet(doc), bolt, doc.Application.Language);

        [Fact]
        public void TheHoleDefinitionDialogWritesEachPartsHoleBackToTheBoltPattern()
        {
            var output = new StringWriter();
            using (var session = Start(output))
            {
                var doc = OpenBoltedPlates(session, output);
                // doRollback is false, so the holes DoChanges writes stay once Commit runs; they
                // are read back after the transaction ends.
                using (var transaction = new FabricationTransaction(doc, doRollback: false, okMessage: "Hole definition"))
                {
                    var bolt = Steel<ScrewBoltPattern>(doc, 12);
                    var ui = HoleDefinitions(doc, bolt);
                    // Parts follow the bolt's parents in order, each named "Plate " plus the
                    // plate's engine handle.
                    Assert.Equal(new[] { "Plate " + Steel<Plate>(doc, 10).Handle, "Plate " + Steel<Plate>(doc, 11).Handle }, ui.Parts.Select(p => p.Name));
                    Assert.Equal(new[] { 0, 1 }, ui.Parts.Select(p => p.Index));
                    // The first part starts out selected.
                    Assert.Same(ui.Parts[0], ui.SelectedPart);
                    // Every hole type is listed once, named from the engine's text table.
                    Assert.Equal(Enum.GetValues(typeof(Hole.eHoleType)).Cast<int>().Distinct().OrderBy(t => t), ui.HoleTypes.Keys.OrderBy(t => t));
                    // A 16 mm bolt with its 2 mm tolerance: round 18 mm holes, a slot as long as the hole, half the plate deep when sunk.
                    var second = ui.Parts[1].HoleData;
                    Assert.Equal((int)Hole.eHoleType.kRound, second.HoleType);
                    Assert.Equal(2.0, second.HoleTolerance, 9);
                    Assert.Equal(18.0, second.SlotLength, 9);
                    Assert.Equal(5.0, second.SunkDepth, 9);

                    // Turns the second part's hole into a 40 mm slot; Direction true is read back
                    // below as HORIZONTAL.
                    second.HoleType = (int)Hole.eHoleType.slotted;
                    second.SlotLength = 40;
                    second.Direction = true;
                    // Under Mono the dialog's closing (a WPF window) fails once the holes are written.
                    Record.Exception(() => ui.DoChanges(null));
                    transaction.Commit();
                }
                // Fetched again from the engine after the transaction, so the check sees what was
                // stored rather than the view model.
                var saved = Steel<ScrewBoltPattern>(doc, 12);
                saved.GetHoles(out var holes);
                // The first part was left alone and stays round.
                Assert.Equal(Hole.eHoleType.kRound, holes[0].Hole.Type);
                var slot = Assert.IsType<SlottedHole>(holes[1].Hole);
                Assert.Equal(40.0, slot.SlotLength, 9);
                Assert.Equal(SlottedHole.eDirection.HORIZONTAL, slot.SlotDirection);
                // The slot keeps the 18 mm diameter of the round hole.
                Assert.Equal(18.0, slot.Diameter, 9);
                // The definition the dialog wrote reports ChangedByUser as 3.
                Assert.Equal(3, saved.GetHoleDefinition(1).ChangedByUser);
            }
        }

        [Fact]
        public void AnAngledHoleShowsItsStandardAngleAndAHeadWiderThanTheHole()
        {
            var output = new StringWriter();
            using (var session = Start(output))
            {
                var doc = OpenBoltedPlates(session, output);
                // doRollback is true: the definitions set here only feed the view model and are
                // discarded afterwards.
                using (var transaction = new FabricationTransaction(doc, doRollback: true, okMessage: "Hole definition"))
                {
                    var bolt = Steel<ScrewBoltPattern>(doc, 12);
                    var definition = bolt.GetHoleDefinition(0);
                    definition.HoleType = Hole.eHoleType.angled;
                    // Alpha_e is in radians; PI/2 is the 90° the view model matches to a standard
                    // angle.
                    definition.Alpha_e = Math.PI / 2;
                    // A negative sunk depth shows in the view model as 5 mm, the same depth the
                    // round hole had.
                    definition.SunkDepth = -1;
                    bolt.SetHoleDefinition(0, definition);
                    var extended = bolt.GetHoleDefinition(1);
                    extended.HoleType = Hole.eHoleType.extended;
                    extended.Alpha_e = 1.0;
                    bolt.SetHoleDefinition(1, extended);

                    var parts = HoleDefinitions(doc, bolt).Parts;
                    Assert.Equal("90°", parts[0].HoleData.SelectedAngle.Name);
                    // The 18 mm hole times 1.8 gives a 32.4 mm head for the angled hole.
                    Assert.Equal(18.0 * 1.8, parts[0].HoleData.HeadDiameter, 9);
                    Assert.Equal(5.0, parts[0].HoleData.SunkDepth, 9);
                    // An extended hole at an angle that is no standard one keeps its own angle, and a narrower head.
                    Assert.Null(parts[1].HoleData.SelectedAngle);
                    Assert.Equal(1.0, parts[1].HoleData.Alpha_e, 9);
                    // The 18 mm hole times 0.8 gives a 14.4 mm head for the extended hole.
                    Assert.Equal(18.0 * 0.8, parts[1].HoleData.HeadDiameter, 9);
                }
            }
        }
    }
}

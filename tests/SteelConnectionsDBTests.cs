/*
 * Exercises the steel connections add-in against a test host, from start-up registration through
 * link tracking, warnings, binary round trips of change records, node data and filers, to plate
 * and beam edits that must survive saving, central synchronization, undo, paste and deletion. Most
 * tests start a session with TestHost.Start and open a JSON model built from the Beam and Proxy
 * helpers. Each steel-model test must call CreateAttachedModel before it draws or links any steel
 * object. StartProcess gives a test fresh add-in steel services and sends console output to the
 * test's writer, so a failing assert can print what the add-in wrote.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.SteelConnectionsDB;
using Autodesk.SteelConnectionsDB.FamilyProfile;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class SteelConnectionsDBTests
    {
        /// <summary>
        /// Manifest name passed to every TestHost.Start call; the start-up test expects the
        /// add-in's Main to report under this name.
        /// </summary>
        private const string Manifest = "Autodesk.SteelConnectionsDB";
        /// <summary>
        /// Fixed steel object id that beams 1 in several tests carry as their SteelExternalId, so
        /// tests can look the link up in both directions and compare against a known value.
        /// </summary>
        private static readonly Guid SteelBeamUid = new Guid("0b8d7c61-31aa-4d1e-9c55-5d3f0f6b7a01");

        /// <summary>
        /// Builds a JSON framing element running 20 units along x at height 10, with coordinates in
        /// feet: a later test reads its far end back as 6096 mm, which is 20 × 304.8. The Material
        /// parameter decides steel or concrete data. When steelUid is given, it is written as the
        /// SteelExternalId parameter, which links the element to that steel object. Without it, the
        /// beam is unlinked.
        /// </summary>
        private static JObject Beam(long id, string material, Guid? steelUid = null)
        {
            var beam = JObject.FromObject(new
            {
                id, @class = "FamilyInstance", category = "OST_StructuralFraming", name = "Beam" + id,
                points = new[] { new[] { 0.0, 0.0, 10.0 }, new[] { 20.0, 0.0, 10.0 } },
                parameters = new { Material = material },
            });
            // A null steelUid leaves the parameter out altogether, rather than writing an empty
            // id.
            if (steelUid != null)
                beam["parameters"]["SteelExternalId"] = steelUid.ToString();
            return beam;
        }

        /// <summary>
        /// Runs the action inside a started transaction and commits it, so the host sees the edit
        /// as one committed change. This is what triggers the updater in the checkout test. If the
        /// action throws, Commit is skipped and only disposal of the transaction runs.
        /// </summary>
        private static void Edit(Document doc, string name, Action action)
        {
            using (var t = new Transaction(doc, name))
            {
                t.Start();
                action();
                t.Commit();
            }
        }

        [Fact]
        public void StartRegistersTheSteelModelCallbackUpdaterAndProviders()
        {
            // The writer collects the host's start-up log, which holds the add-in's success line.
            var output = new StringWriter();
            using (TestHost.Start(output, Manifest))
            {
                Assert.Contains("Autodesk.SteelConnectionsDB.Main started, Succeeded", output.ToString());
                // Start must hook the add-in into the host's steel manager as both callback and
                // library, register the dynamic updater, set the connections provider and add a
                // force provider add-in.
                Assert.IsType<SteelModelCallback>(Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().Callback);
                Assert.Same(SteelModelLibrary.Instance, Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().Library);
                Assert.True(UpdaterRegistry.IsUpdaterRegistered(SteelModelDynamicUpdater.UpdaterId));
                Assert.IsType<StructuralConnectionsProvider>(StructuralConnectionsProviderRegistry.Provider);
                Assert.Contains(ForceProviderAddInManager.GetInstance().AddIns, a => a is RevitForceProviderAddIn);
            }
        }

        [Fact]
        public void UserEditsOfALinkedBeamAreCollectedForCheckoutButTheAddInsOwnAreNot()
        {
            // Beam 1 is linked to SteelBeamUid, beam 2 to a fresh id, and beam 3 has no link.
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                var other = Guid.NewGuid();
                session.Open(TestHost.Model(Beam(1, "Steel S235", SteelBeamUid), Beam(2, "Steel S235", other), Beam(3, "Steel S235")));
                var doc = session.UIApplication.ActiveUIDocument.Document;
                // The add-in announces its own change of beam 2; the user changes 1, 2 and the unlinked 3.
                SteelModelDynamicUpdater.FabricationElementWillBeCreatedOrModified(doc, GeomObjectType.Joint, new[] { other });
                Edit(doc, "Move beams", () =>
                {
                    foreach (var id in new[] { 1L, 2L, 3L })
                        doc.GetElement(new ElementId(id)).ParameterStore["Comments"] = "moved";
                });
                Assert.Equal(new[] { new ElementId(1L) }, SteelModelDynamicUpdater.GetElements2Checkout(doc).ToArray());
                SteelModelDynamicUpdater.Clear(doc);
                // Clear empties the collected set for the document, so the list checked out next
                // starts anew.
                Assert.Empty(SteelModelDynamicUpdater.GetElements2Checkout(doc));
            }
        }

        [Fact]
        public void WarningsWaitUntilTheGatekeeperFlushesThemOnTheirElements()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                session.Open(TestHost.Model(Beam(1, "Steel S235", SteelBeamUid), Beam(2, "Steel S235")));
                var doc = session.UIApplication.ActiveUIDocument.Document;
                // While the gatekeeper lives, posted warnings are held back: nothing reaches
                // doc.PostedFailures until it is disposed at the end of the using block.
                using (new RvtExtWarnings.LazyFailureGatekeeper(doc))
                {
                    RvtExtWarnings.PostWarning(doc, new ElementId(1L), RvtExtWarnings.ConnectionFailedWarning);
                    // A second post of the same warning on the same element: the flush is expected
                    // to post it once.
                    RvtExtWarnings.PostWarning(doc, new ElementId(1L), RvtExtWarnings.ConnectionFailedWarning);
                    RvtExtWarnings.PostWarning(doc, new ElementId(2L), RvtExtWarnings.InvalidNoInputObjects);
                    // Clearing beam 2 before the flush drops its pending warning, so only beam 1's
                    // survives.
                    RvtExtWarnings.ClearWarnings(doc, new ElementId(2L));
                    Assert.Empty(doc.PostedFailures);
                }
                // One failure for beam 1 (the same warning twice is posted once); beam 2's was cleared.
                var failure = Assert.Single(doc.PostedFailures);
                Assert.Equal(RvtExtWarnings.ConnectionFailedWarning, failure.GetFailureDefinitionId());
                Assert.Equal(new ElementId(1L), failure.GetFailingElements().Single());
            }
        }

        [Fact]
        public void WarningsPostedWhileAChangeIsReplayedGoToTheMemoryListAndSurviveItsBinaryForm()
        {
            // MemoryWarnings is static, so the finally block resets it to null to keep the list
            // out of other tests.
            RvtExtWarnings.MemoryWarnings = new MemoryWarningsList();
            try
            {
                var uid = Guid.NewGuid();
                // With a null document, the warnings go to the memory list. One is keyed by
                // element id and one by steel object id.
                RvtExtWarnings.PostWarning(null, new ElementId(7L), RvtExtWarnings.WrongModifier);
                RvtExtWarnings.PostWarning(null, uid, RvtExtWarnings.InvalidContourCut_Error);
                // The count takes both keys at once and finds both warnings: 1 by element 7 plus 1
                // by uid gives 2.
                Assert.Equal(2, RvtExtWarnings.CountOfAsyncWarnings(null, new ElementId(7L), uid));

                // The copy is rebuilt only from GetBinaryData, so its matches below show that ids,
                // keys and order survive serialization.
                var copy = new MemoryWarningsList(RvtExtWarnings.MemoryWarnings.GetBinaryData());
                // Each lookup passes the unused key as its empty value: Guid.Empty for the
                // element-keyed warning, InvalidElementId for the uid-keyed one.
                Assert.Equal(1, copy.CountWarningsFor(new ElementId(7L), Guid.Empty));
                Assert.Equal(1, copy.CountWarningsFor(ElementId.InvalidElementId, uid));
                // Index 1 is the second warning posted, the contour-cut error, so the list keeps
                // posting order.
                Assert.Equal(RvtExtWarnings.InvalidContourCut_Error.Guid, copy.Warnings[1]._failId.Guid);
            }
            finally
            {
                RvtExtWarnings.MemoryWarnings = null;
            }
        }

        [Fact]
        public void AChangeRecordReadsBackWhatItSaved()
        {
            var targets = new System.Collections.Generic.HashSet<Guid> { Guid.NewGuid(), Guid.NewGuid() };
            var change = new ChangeInfo_BasicChange(SteelElementChangeType.kDelete, targets);
            var ms = new MemoryStream();
            // A leading 0xFF byte, with index starting at 1, makes SetFrom read from an offset. A
            // reader that began at 0 would misparse the data.
            ms.WriteByte(0xFF);
            change.SaveTo(ms);
            int index = 1;
            // The reader is constructed with a different change type, so the assert shows the type
            // comes from the bytes, not the constructor.
            var read = new ChangeInfo_BasicChange(SteelElementChangeType.kUpdateBeam);
            read.SetFrom(ms.ToArray(), ref index);
            Assert.Equal(SteelElementChangeType.kDelete, read.ChangeType);
            Assert.Equal(targets, read.TargetSteelElementIds);
            // The index must end at the stream's length: SetFrom advances it past exactly the 1
            // prefix byte plus what SaveTo wrote.
            Assert.Equal(ms.Length, index);
        }

        [Fact]
        public void ANodesEffortsReadBackPastASetTooShortToKeep()
        {
            // Node 5 has a set holding only its load case name; node 6 a whole set, the name and the 12 forces.
            var node = new NodeData();
            node.Results.Add(new ElementId(5L), new System.Collections.Generic.List<object[]> { new object[] { "LC0" } });
            // Node 6's set has 13 items: index 0 is the name "LC1" and indices 1 to 12 hold 1.0 to
            // 12.0, so item [12] is 12.0.
            node.Results.Add(new ElementId(6L), new System.Collections.Generic.List<object[]> { new object[] { "LC1" }.Concat(Enumerable.Range(1, 12).Select(i => (object)(double)i)).ToArray() });
            var ms = new MemoryStream();
            node.SaveTo(ms);
            var read = new NodeData();
            int index = 0;
            read.SetFrom(ms.ToArray(), ref index);
            // The one-item set is still written, but it is dropped on reading, which leaves node 5
            // with an empty list.
            Assert.Empty(read.Results[new ElementId(5L)]);
            Assert.Equal(12.0, (double)Assert.Single(read.Results[new ElementId(6L)])[12]);
            // Index at the stream's length shows the short set's bytes were read past, not left
            // unread.
            Assert.Equal(ms.Length, index);
        }

        [Fact]
        public void ANodesEffortSetsAreIndexedAcrossAllItsNodeData()
        {
            // Makes node data with driver 5 at the node's end. It holds one effort set per load
            // case name, each made of the name and twelve forces of 1000.0.
            NodeData Node(params string[] loadCases)
            {
                var data = new NodeData();
                data.Drivers.Add(new ElementId(5L));
                data.NodeEnd.Add(true);
                data.Results.Add(new ElementId(5L), loadCases.Select(lc => new object[] { lc }.Concat(Enumerable.Repeat((object)1000.0, 12)).ToArray()).ToList());
                return data;
            }
            // The design module asks for each of the node's sets, 0 to length - 1.
            using (var joint = new MemorySMJoint(new Autodesk.AdvanceSteel.ConstructionTypes.UserAutoConstructionObject(), null, null,
                new System.Collections.Generic.List<NodeData> { Node("LC1", "LC2"), Node("LC3") }))
            {
                // The joint sums sets across its node data: 2 sets from the first plus 1 from the
                // second gives 3.
                Assert.Equal(3, joint.GetNodeEffortSetsLengthAtId("5"));
                // Indices 0 and 1 reach the first node data's sets and index 2 the second's, in
                // list order. The ?. turns a missing set into a null name, which would fail the
                // comparison.
                Assert.Equal(new[] { "LC1", "LC2", "LC3" }, Enumerable.Range(0, 3).Select(i => joint.GetNodeEffortSetAtId("5", i)?.LoadCaseName));
            }
        }

        [Fact]
        public void AConnectionsDetailedParametersReadBackPastAnItemOfAnotherType()
        {
            var filer = new Autodesk.AdvanceSteel.ConstructionTypes.Filer();
            // A boolean item comes first, so reading "Count" has to step over an item of another
            // type.
            filer.WriteItem(true, "Flag");
            filer.WriteItem(7, "Count");
            var ms = new MemoryStream();
            Autodesk.SteelConnectionsDB.Utils.SteelModelUtilities.SaveTo(filer, ms);
            int index = 0;
            var read = Autodesk.SteelConnectionsDB.Utils.SteelModelUtilities.DeserializeFiler(ms.ToArray(), ref index);
            // Reading by name finds the int written after the boolean, and the index ends exactly
            // at the data's end.
            Assert.Equal(7, read.ReadItem("Count"));
            Assert.Equal(ms.Length, index);
        }

        [Fact]
        public void ABeamsStructuralDataComesFromItsCategoryAndMaterial()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                // Element 1 is a steel beam, element 2 a concrete beam by its material, and
                // element 3 a wall of another category.
                session.Open(TestHost.Model(Beam(1, "Steel S235"), Beam(2, "Concrete C30/37"),
                    JObject.FromObject(new { id = 3, @class = "Element", category = "OST_Walls", name = "Wall" })));
                var doc = session.UIApplication.ActiveUIDocument.Document;

                var steel = Assert.IsType<BeamData>(doc.GetElement(new ElementId(1L)).GetObjectData(doc));
                Assert.Equal(ObjectData.StructuralObjectType.Beam, steel.ObjectType);
                Assert.Equal("Steel S235", steel.Material);
                Assert.False(steel.IsConcreteObject);
                // The concrete material alone turns the same framing category into a ConcreteBeam
                // object type.
                Assert.Equal(ObjectData.StructuralObjectType.ConcreteBeam, doc.GetElement(new ElementId(2L)).GetObjectData(doc).ObjectType);
                // A wall is not structural framing, so it yields no object data at all.
                Assert.Null(doc.GetElement(new ElementId(3L)).GetObjectData(doc));

                // The object data round-trips through its binary form, as a change record keeps it.
                byte[] data = null;
                // SaveTo gets a null array by reference and fills it, so data.Length is the exact
                // size written.
                steel.SaveTo(ref data);
                // Reading back into a plain ObjectData keeps the base fields such as Material, and
                // consumes the whole array.
                var read = new ObjectData();
                int index = 0;
                read.SetFrom(data, ref index);
                Assert.Equal("Steel S235", read.Material);
                Assert.Equal(data.Length, index);
            }
        }

        [Fact]
        public void TheLinkBetweenElementsAndSteelObjectsIsFoundBothWays()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                session.Open(TestHost.Model(Beam(1, "Steel S235", SteelBeamUid), Beam(2, "Steel S235")));
                var doc = session.UIApplication.ActiveUIDocument.Document;
                // The standard link reads each element's SteelExternalId parameter. An unlinked
                // element maps to Guid.Empty, while a linked id maps back to its element.
                var link = new RvtExtLink_Std(doc);
                Assert.Equal(SteelBeamUid, link.GetExtUniqueId(new ElementId(1L)));
                Assert.Equal(new ElementId(1L), link.GetRevitId(SteelBeamUid));
                Assert.Equal(Guid.Empty, link.GetExtUniqueId(new ElementId(2L)));
                Assert.Equal(SteelBeamUid, doc.GetElement(new ElementId(1L)).GetExtObjectId(doc).ExtId);
            }
        }

        /// <summary>
        /// Builds a closed counterclockwise rectangle in the z = 0 plane from the origin. The
        /// modulo joins the last corner back to the first: at i = 3 the edge runs from (0, height)
        /// to (0, 0). Corner index 2 is (width, height), which the plate asserts and Width read.
        /// </summary>
        private static CurveLoop Rectangle(double width, double height)
        {
            var corners = new[] { new XYZ(0, 0, 0), new XYZ(width, 0, 0), new XYZ(width, height, 0), new XYZ(0, height, 0) };
            var loop = new CurveLoop();
            for (int i = 0; i < 4; i++)
                loop.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
            return loop;
        }

        /// <summary>
        /// A host element of the steel proxy class in the connections category. Plates are drawn on
        /// it and linked to it.
        /// </summary>
        private static JObject Proxy(long id) => JObject.FromObject(new { id, @class = "SteelProxyElement", category = "OST_StructConnections", name = "Plate" });

        /// <summary>A session as a new host process: the add-in's steel services, stopped when an earlier session shut down, are made anew as a new process would make them.</summary>
        private static Host.HostSession StartProcess(StringWriter output)
        {
            // Sets the static _has field of SteelDwgServices to an instance made through its
            // non-public constructor, so each session starts with services that were never shut
            // down.
            typeof(SteelDwgServices).GetField("_has", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, Activator.CreateInstance(typeof(SteelDwgServices), true));
            // Routes console writes into the same writer as the host log, so assert messages can
            // show them.
            Console.SetOut(output);
            return TestHost.Start(output, Manifest);
        }

        [Fact]
        public void APlateDrawnInTheHostIsSavedWithTheDocumentAndLoadedAgainWhenItOpens()
        {
            var output = new StringWriter();
            using (var session = StartProcess(output))
            {
                session.Open(TestHost.Model(Proxy(10)));
                var doc = session.UIApplication.ActiveUIDocument.Document;
                var callback = Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().Callback;
                // The attached steel model is made as a first connection makes it; the plate is drawn on the host element.
                Assert.True(Autodesk.SteelConnectionsDB.SteelModelManager.Instance.CreateAttachedModel(doc), output.ToString());
                Assert.True(callback.CreateExternalElement(doc, new ElementId(10L), GeomObjectType.Plate, new[] { Rectangle(2, 1) }, new Reference[0], XYZ.BasisZ, out _), output.ToString());
                var att = Autodesk.SteelConnectionsDB.SteelModelManager.Instance.GetAttachments(doc);
                var plate = Assert.IsType<Autodesk.AdvanceSteel.Modelling.Plate>(Assert.Single(att.Db.GetObjectIds(null).Select(Autodesk.AdvanceSteel.CADAccess.FilerObject.GetFilerObject)));
                // Drawing the plate writes the plate's unique id onto element 10 as its external
                // id.
                Assert.Equal(plate.GetUniqueId(), SteelElementProperties.GetExternalId(doc, new ElementId(10L)));

                // Saving keeps the steel model in the document; the model file opened again loads it.
                Assert.True(callback.SaveModelData(doc), output.ToString());
                // Save writes the document with its steel model, and opening the saved file gives
                // a new document with its own attachments.
                var reopened = session.Open(session.Save()).Document;
                var loaded = Autodesk.SteelConnectionsDB.SteelModelManager.Instance.GetAttachments(reopened);
                // A different attachments object shows the steel model was loaded from the saved
                // data rather than reused from the first document.
                Assert.True(loaded != null && loaded != att, output.ToString());
                Autodesk.AdvanceSteel.Modelling.Plate plateAgain;
                // The loaded database is read inside a DocumentAccess on its steel document.
                using (new Autodesk.AdvanceSteel.DocumentManagement.DocumentAccess(loaded.ASDoc, true))
                    plateAgain = Assert.IsType<Autodesk.AdvanceSteel.Modelling.Plate>(Assert.Single(loaded.Db.GetObjectIds(null).Select(Autodesk.AdvanceSteel.CADAccess.FilerObject.GetFilerObject)));
                Assert.Equal(plate.GetUniqueId(), plateAgain.GetUniqueId());
                Assert.Equal(new ElementId(10L), loaded.RevitLink.GetRevitId(plateAgain.GetUniqueId()));
                // The contour came in feet and is kept in millimetres.
                var contour = plateAgain.GetOuterContour(new Autodesk.AdvanceSteel.CADAccess.Matrix3d());
                Assert.Equal(4, contour.VertexCount);
                // The rectangle was 2 × 1 ft. At 304.8 mm per foot, corner 2 lies at 609.6 by
                // 304.8 mm.
                Assert.Equal(609.6, contour.Vertices[2].x, 6);
                Assert.Equal(304.8, contour.Vertices[2].y, 6);
            }
        }

        [Fact]
        public void APlatesLocalChangesAreCheckedInAndAnotherUsersReachTheDocumentWhenItSynchronizesWithCentral()
        {
            var output = new StringWriter();
            // A temp file that serves as both the local and the central path, so each sync writes
            // to and reads from the same file. It is deleted after the session ends.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            using (var session = StartProcess(output))
            {
                var model = TestHost.Model(Proxy(10));
                model["path"] = path;
                model["central"] = new JObject { ["path"] = path };
                var mine = session.Open(model).Document;
                var uid = DrawPlate(session, output, 2).GetUniqueId();
                // The plate's changes are kept as the model's local changes until a sync checks them in.
                var att = Autodesk.SteelConnectionsDB.SteelModelManager.Instance.GetAttachments(mine);
                // Before any sync, the plate's changes wait in ModelChanges as local changes.
                Assert.True(att.ModelChanges != null && att.ModelChanges.AnyChanges(), output.ToString());
                mine.SynchronizeWithCentral(new TransactWithCentralOptions(), new SynchronizeWithCentralOptions());
                // One sync checks in one increment, leaves no local changes and drops the pending
                // ModelChanges.
                Assert.Equal(1, SteelModelInfo.Instance(mine).GetExtModelChangesIncrementsCount());
                Assert.Equal(0, SteelModelInfo.Instance(mine).GetExtModelLocalChangesIncrementSize());
                Assert.Null(att.ModelChanges);
                // Another user's local copy of the central model, synchronized once.
                var copy = Host.ModelFile.Load(path);
                copy["path"] = path;
                copy["central"] = model["central"];
                var theirs = session.Open(copy).Document;
                theirs.SynchronizeWithCentral(new TransactWithCentralOptions(), new SynchronizeWithCentralOptions());

                // The plate is widened from 2 ft to 3 ft in the first document only.
                Assert.True(Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().Callback.ModifyExternalObject(mine, uid, new Reference[0], GeomObjectType.PLATE, new[] { Rectangle(3, 1) }, XYZ.BasisZ), output.ToString());
                mine.SynchronizeWithCentral(new TransactWithCentralOptions(), new SynchronizeWithCentralOptions());
                // The other copy still shows 2 ft (609.6 mm) after the first user's sync, because
                // changes reach it only when it syncs itself.
                Assert.Equal(609.6, Width(theirs, uid), 6);
                theirs.SynchronizeWithCentral(new TransactWithCentralOptions(), new SynchronizeWithCentralOptions());
                // After its own sync it shows 3 ft, 914.4 mm, and now counts 2 increments: the
                // plate's creation and the widening.
                Assert.Equal(914.4, Width(theirs, uid), 6);
                Assert.Equal(2, SteelModelInfo.Instance(theirs).GetExtModelChangesIncrementsCount());
            }
            File.Delete(path);
        }

        /// <summary>
        /// Creates the attached model, draws a width × 1 ft plate on proxy element 10, and returns
        /// the steel plate found through the external id written on element 10. The session must
        /// have opened a model containing Proxy(10).
        /// </summary>
        private static Autodesk.AdvanceSteel.Modelling.Plate DrawPlate(Host.HostSession session, StringWriter output, double width)
        {
            var doc = session.UIApplication.ActiveUIDocument.Document;
            Assert.True(Autodesk.SteelConnectionsDB.SteelModelManager.Instance.CreateAttachedModel(doc), output.ToString());
            Assert.True(Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().Callback.CreateExternalElement(doc, new ElementId(10L), GeomObjectType.Plate, new[] { Rectangle(width, 1) }, new Reference[0], XYZ.BasisZ, out _), output.ToString());
            return (Autodesk.AdvanceSteel.Modelling.Plate)Autodesk.SteelConnectionsDB.SteelModelManager.Instance.GetASObject(doc, SteelElementProperties.GetExternalId(doc, new ElementId(10L)));
        }

        /// <summary>
        /// Returns the x of the outer contour's corner 2, which is the plate's width in
        /// millimetres. For example, 3 ft gives 914.4.
        /// </summary>
        private static double Width(Document doc, Guid uid) =>
            ((Autodesk.AdvanceSteel.Modelling.Plate)Autodesk.SteelConnectionsDB.SteelModelManager.Instance.GetASObject(doc, uid)).GetOuterContour(new Autodesk.AdvanceSteel.CADAccess.Matrix3d()).Vertices[2].x;

        [Fact]
        public void APlatesNewContourFromTheHostIsUndoneAndRedoneWithTheHostsUndoItems()
        {
            var output = new StringWriter();
            using (var session = StartProcess(output))
            {
                session.Open(TestHost.Model(Proxy(10)));
                var doc = session.UIApplication.ActiveUIDocument.Document;
                var uid = DrawPlate(session, output, 2).GetUniqueId();
                var host = Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance();
                Assert.True(host.Callback.ModifyExternalObject(doc, uid, new Reference[0], GeomObjectType.PLATE, new[] { Rectangle(3, 1) }, XYZ.BasisZ), output.ToString());
                Assert.Equal(914.4, Width(doc, uid), 6);

                // The edit's changes went into the undo item the add-in asked the host for.
                var editItem = host.UndoItems.Last();
                host.Callback.OnUndo(doc, editItem);
                // Undo brings back the 2 ft contour (609.6 mm), and redo brings back the 3 ft one
                // (914.4 mm).
                Assert.Equal(609.6, Width(doc, uid), 6);
                host.Callback.OnRedo(doc, editItem);
                Assert.Equal(914.4, Width(doc, uid), 6);
            }
        }

        [Fact]
        public void TheHostReadsASteelElementsDataThroughItsProxy()
        {
            var output = new StringWriter();
            using (var session = StartProcess(output))
            {
                session.Open(TestHost.Model(Proxy(10)));
                var doc = session.UIApplication.ActiveUIDocument.Document;
                var uid = DrawPlate(session, output, 2).GetUniqueId();
                // GetObject resolves a steel unique id to the host's element for it. An unknown id
                // gives null.
                var element = Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().Callback.GetObject(doc, uid);
                Assert.True(element != null && element.IsValid(), output.ToString());
                Assert.Null(Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().Callback.GetObject(doc, Guid.NewGuid()));
            }
        }

        [Fact]
        public void DeletingASteelElementInTheHostErasesItsObjectWhenThePendingChangesRun()
        {
            var output = new StringWriter();
            using (var session = StartProcess(output))
            {
                session.Open(TestHost.Model(Proxy(10)));
                var doc = session.UIApplication.ActiveUIDocument.Document;
                var uid = DrawPlate(session, output, 2).GetUniqueId();
                var callback = Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().Callback;

                // The deletion is only registered here, and the steel object still exists
                // afterwards.
                callback.ElementsDeleted(doc, new[] { new ElementId(10L) }, new[] { uid });
                Assert.True(callback.AreChangesRegistered(doc));
                Assert.NotNull(Autodesk.SteelConnectionsDB.SteelModelManager.Instance.GetASObject(doc, uid));

                // The host asks for the fabrication data with the delayed work done: the deletion runs.
                callback.AddFabricationData(doc, new ElementId[0], true);
                Assert.False(callback.AreChangesRegistered(doc));
                Assert.Null(Autodesk.SteelConnectionsDB.SteelModelManager.Instance.GetASObject(doc, uid));
            }
        }

        [Fact]
        public void StartingTheSteelEngineUnpacksItsContentOfANewBuildIntoTheDataFolder()
        {
            // Builds a temporary tree: AS as the data folder, SC/V7 as the connections content
            // folder holding the zip, and the build number file one level up in SC.
            var root = Path.Combine(Path.GetTempPath(), "steel-content-" + Guid.NewGuid());
            var data = Directory.CreateDirectory(Path.Combine(root, "AS")).FullName;
            var content = Directory.CreateDirectory(Path.Combine(root, "SC", "V7")).FullName;
            File.WriteAllText(Path.Combine(root, "SC", "AS_ContentBuildNumber.txt"), "26.0.7");
            using (var zip = System.IO.Compression.ZipFile.Open(Path.Combine(content, "SteelConnections_V7.zip"), System.IO.Compression.ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("AS_MaterialsPath.mdf").Open()))
                writer.Write("materials");
            var settings = Autodesk.AdvanceSteel.ASSettings.ASSettingsHandler.Instance;
            const string machine = Autodesk.AdvanceSteel.ASSettings.ASSettingsUtils.ASSettingsPath_MachineEnvironment;
            // The data path settings are machine-wide on the settings singleton, so the finally
            // block writes them back and deletes the temporary tree.
            settings.SetValue(machine, "DataPath", data);
            settings.SetValue(machine, "SteelConnectionsDataPath", content);
            try
            {
                var output = new StringWriter();
                using (var session = StartProcess(output))
                {
                    session.Open(TestHost.Model(Proxy(10)));
                    // The engine starts when the first steel model is made.
                    Assert.True(Autodesk.SteelConnectionsDB.SteelModelManager.Instance.CreateAttachedModel(session.UIApplication.ActiveUIDocument.Document), output.ToString());
                    Assert.Equal("materials", File.ReadAllText(Path.Combine(data, "AS_MaterialsPath.mdf")));
                    Assert.Equal("26.0.7", File.ReadAllText(Path.Combine(data, "AS_ContentBuildNumber.txt")).Trim());
                }
            }
            finally
            {
                settings.SetValue(machine, "DataPath", "");
                settings.SetValue(machine, "SteelConnectionsDataPath", "");
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void TheConnectionCatalogueListsThePalettesConnectionTypesByCommandWithTheirCategory()
        {
            // The palette file goes into a V7 folder under a unique temp folder, and the finally
            // block deletes that parent folder.
            var content = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "steel-palette-" + Guid.NewGuid(), "V7")).FullName;
            var typeId = Guid.NewGuid();
            File.WriteAllText(Path.Combine(content, "SteelConnectionsData.xml"),
                "<PaletteData><ResourceDll>Images.dll</ResourceDll><Categories><PaletteCategory><Name>Base plates</Name><Image>base.png</Image><Items>" +
                $"<PaletteItem><TypeId>{typeId}</TypeId><Command>BasePlate2Holes</Command><Description>Base plate</Description></PaletteItem>" +
                "</Items></PaletteCategory></Categories></PaletteData>");
            var settings = Autodesk.AdvanceSteel.ASSettings.ASSettingsHandler.Instance;
            const string machine = Autodesk.AdvanceSteel.ASSettings.ASSettingsUtils.ASSettingsPath_MachineEnvironment;
            settings.SetValue(machine, "SteelConnectionsDataPath", content);
            try
            {
                // The catalogue is read once a process, from the palette file of the steel connections' data folder.
                ConnectionTypesContainer catalogue;
                using (StartProcess(new StringWriter()))
                    catalogue = (ConnectionTypesContainer)Activator.CreateInstance(typeof(ConnectionTypesContainer), true);
                // The lookup uses the command in upper case while the file has BasePlate2Holes, so
                // the command is matched regardless of this difference in case.
                var item = catalogue.GetStructuralConnectionData("BASEPLATE2HOLES");
                Assert.Equal(typeId, item.TypeId);
                Assert.Equal("Base plates", item.CategoryName);
                Assert.False(item.HasCodeCheckEngine);
                // Looking up by type id returns the same item instance the command lookup gave.
                Assert.Same(item, catalogue.GetConnectionByType(typeId));
                Assert.Null(catalogue.GetConnectionByType(Guid.NewGuid()));
                Assert.Equal("Images.dll", catalogue.ResourceDLL);
            }
            finally
            {
                settings.SetValue(machine, "SteelConnectionsDataPath", "");
                Directory.Delete(Path.GetDirectoryName(content), true);
            }
        }

        [Fact]
        public void APastedSteelElementIsLinkedToAPastedCopyOfItsSteelObject()
        {
            var output = new StringWriter();
            using (var session = StartProcess(output))
            {
                session.Open(TestHost.Model(Proxy(10), Proxy(11)));
                var doc = session.UIApplication.ActiveUIDocument.Document;
                var uid = DrawPlate(session, output, 2).GetUniqueId();
                var callback = Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().Callback;
                var cutId = Guid.NewGuid();

                // The host copies element 10 and pastes it as element 11.
                callback.OnCopyElements(doc, new System.Collections.Generic.HashSet<ElementId> { new ElementId(10L) }, cutId);
                callback.InitializeTargetDoc(doc, cutId);
                // The pasted element comes with the copied element's parameters, its link among them.
                foreach (var parameter in doc.GetElement(new ElementId(10L)).ParameterStore)
                    doc.GetElement(new ElementId(11L)).ParameterStore[parameter.Key] = parameter.Value;
                // The paste maps element 10 to 11. Element 11 arrives holding 10's link, and is
                // expected to get a link to a new copy of the plate.
                callback.OnPasteElements(doc, cutId, new System.Collections.Generic.Dictionary<ElementId, ElementId> { { new ElementId(10L), new ElementId(11L) } });

                var pastedUid = SteelElementProperties.GetExternalId(doc, new ElementId(11L));
                // The pasted element must carry a new, non-empty steel id, while the original
                // plate keeps its own and its 609.6 mm width.
                Assert.True(pastedUid != Guid.Empty && pastedUid != uid, output.ToString());
                Assert.Equal(609.6, Width(doc, pastedUid), 6);
                Assert.Equal(609.6, Width(doc, uid), 6);
                callback.OnCutWillBeDestroyed(cutId);
            }
        }

        [Fact]
        public void SavingReportsTheModelsSteelObjectsToAnalytics()
        {
            var output = new StringWriter();
            using (var session = StartProcess(output))
            {
                session.Open(TestHost.Model(Proxy(10)));
                var doc = session.UIApplication.ActiveUIDocument.Document;
                DrawPlate(session, output, 2);
                session.Save();
                // Last picks the ModelAnalytics event the save just reported. Its values are
                // strings.
                var analytics = SteelADPAnalytics.Instance.Events.Last(e => e.Key == "ModelAnalytics").Value;
                // The plate is linked to a host element: it counts as a plate element and a plate object.
                Assert.Equal("1", analytics["NumPlateElements"]);
                Assert.Equal("1", analytics["NumTotalPlateObjects"]);
                Assert.Equal("0", analytics["NumTotalBoltPatternObjects"]);
                Assert.Contains("Analytics ModelAnalytics: ", output.ToString());
            }
        }

        [Fact]
        public void AMovedHostBeamMovesItsSteelBeamWhenThePendingChangesRun()
        {
            var output = new StringWriter();
            using (var session = StartProcess(output))
            {
                // The beam runs from x = 0 to 20 ft at z = 10 ft.
                session.Open(TestHost.Model(Beam(20, "Steel S235")));
                var doc = session.UIApplication.ActiveUIDocument.Document;
                var member = doc.GetElement(new ElementId(20L));
                Assert.True(Autodesk.SteelConnectionsDB.SteelModelManager.Instance.CreateAttachedModel(doc), output.ToString());
                Guid uid;
                // The steel beam is made from the element's BeamData inside a fabrication
                // transaction. AddToElement then writes its id onto the element as the link.
                using (var transaction = new FabricationTransaction(doc, false, "link beam"))
                {
                    var id = ASCreator.Create(doc, (BeamData)member.GetObjectData(doc));
                    uid = Autodesk.AdvanceSteel.CADAccess.FilerObject.GetFilerObject(id).GetUniqueId();
                    transaction.Commit();
                }
                SteelElementProperties.AddToElement(member, uid, true);
                var steelBeam = (Autodesk.AdvanceSteel.Modelling.Beam)Autodesk.SteelConnectionsDB.SteelModelManager.Instance.GetASObject(doc, uid);
                // The 20 ft end is 20 × 304.8 = 6096 mm.
                Assert.Equal(6096.0, steelBeam.GetPointAtEnd().x, 6);

                // The user lengthens the member to 30 ft; the host tells the member's steel element.
                Edit(doc, "Lengthen", () => member.Location = new LocationCurve(Line.CreateBound(new XYZ(0, 0, 10), new XYZ(30, 0, 10))));
                var callback = Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().Callback;
                // UpdateFrom only registers the change, which the AddFabricationData call then
                // carries out.
                callback.GetObject(doc, uid).UpdateFrom(member.Id);
                Assert.True(callback.AreChangesRegistered(doc), output.ToString());
                callback.AddFabricationData(doc, new ElementId[0], true);
                steelBeam = (Autodesk.AdvanceSteel.Modelling.Beam)Autodesk.SteelConnectionsDB.SteelModelManager.Instance.GetASObject(doc, uid);
                // The 30 ft end gives 9144 mm, and the height stays 10 ft, or 3048 mm.
                Assert.Equal(9144.0, steelBeam.GetPointAtEnd().x, 6);
                Assert.Equal(3048.0, steelBeam.GetPointAtEnd().z, 6);
            }
        }
    }
}

/*
 * Runs the infrastructure add-in through the test host against a road alignment stored as a
 * DirectShape, and checks what its commands print and save. Road builds that element: its geometry
 * is JSON in metres inside an entity parameter, and its displayed stations are in feet as built-in
 * parameters. Model adds a site plan as the active view, a spot dimension type and an arrow type,
 * and selects element 2, so a road built with id 2 is the selected one. Expected stations are in
 * feet: station 1000 m is 1000 / 0.3048 = 3280.84 ft.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class AutodeskRevitDBInfrastructureTests
    {
        /// <summary>
        /// Name of the add-in manifest the host loads for each session in this class.
        /// </summary>
        private const string Manifest = "Autodesk.Revit.DB.Infrastructure";
        /// <summary>
        /// Prefix of the entity parameters Road writes: the bare key holds the schema name, and
        /// suffixed keys hold the JSON, the units and the GUID.
        /// </summary>
        private const string Entity = "Entity:5b8e4b9a-0241-4a5e-9c2d-7a1f3e6d0241";
        /// <summary>
        /// One metre is 3.28084 ft. It is used both as the JSON scale and to turn metre stations
        /// into the feet the parameters hold.
        /// </summary>
        private const double FeetPerMetre = 1 / 0.3048;

        /// <summary>
        /// A road in metres from station 1000: 100 m east, a quarter circle of radius 50 m to the left, 100 m north;
        /// its profile climbs 10 m over the first 100 m, then stays level. Displayed from 1000 to 1250.
        /// </summary>
        private static JObject Road(long id, string guid = "0c9e2b6e-4a41-4f0e-8d24-0410a11e0041", string category = "OST_Alignments")
        {
            // The plan has two lines and an arc, and the profile is a list of (distance,
            // elevation) points. The arc starts where the first line ends and sweeps a quarter
            // turn about (100, 50) to end at (150, 50), where the last line starts. The length is
            // 100 + 78.54 + 100 = 278.54 m, so the last station is 1278.54 m, or 4194.684 ft.
            var json = new JObject
            {
                ["guid"] = guid, ["name"] = "Main Road", ["startStation"] = 1000, ["scale"] = FeetPerMetre,
                ["horizontal"] = JArray.Parse("[{\"line\": [[0, 0], [100, 0]]}, {\"arc\": {\"start\": [100, 0], \"center\": [100, 50], \"sweep\": " + Math.PI / 2 + "}}, {\"line\": [[150, 50], [150, 150]]}]"),
                ["vertical"] = JArray.Parse("[[0, 10], [100, 20], [300, 20]]"),
            };
            // The displayed end of 1250 m gives 4101.05 ft, which is short of the alignment's end;
            // the out-of-range test relies on this gap.
            var parameters = new JObject
            {
                ["INFRASTRUCTURE_ALIGNMENT_NAME"] = "Main Road", ["INFRASTRUCTURE_ALIGNMENT_DESCRIPTION"] = "Centre line",
                ["INFRASTRUCTURE_ALIGNMENT_DISPLAYED_START_STATION"] = 1000 * FeetPerMetre, ["INFRASTRUCTURE_ALIGNMENT_DISPLAYED_END_STATION"] = 1250 * FeetPerMetre,
                [Entity] = "AlignmentSchema", [Entity + ":JSON"] = json.ToString(), [Entity + ":GeometryStationingUnits"] = "unit:meters",
            };
            // With a null guid the GUID parameter is left out, and the alignment search then skips
            // the element.
            if (guid != null)
            {
                parameters[Entity + ":GUID"] = guid;
            }
            // A category other than alignments also keeps the element out of the search.
            return new JObject { ["id"] = id, ["class"] = "DirectShape", ["category"] = category, ["name"] = "Main Road", ["parameters"] = parameters };
        }

        private static JObject Model(params JObject[] elements)
        {
            // Type 3 is the stationing spot dimension type. Type 4 is an arrow with its head
            // hidden and of zero size, and the label test checks the arrow that the add-in's type
            // points to.
            var model = TestHost.Model(new[]
            {
                JObject.FromObject(new { id = 1, @class = "View", category = "OST_Views", name = "Site Plan" }),
                JObject.FromObject(new { id = 3, @class = "SpotDimensionType", name = "Alignment Station", parameters = new { StyleType = "AlignmentStationing" } }),
                JObject.FromObject(new { id = 4, @class = "ElementType", name = "Arrow", parameters = new { DIM_TICK_ARROW_HEAD_STYLE = 7, HOSTED_ARROW_HEAD_IS_VISIBLE_IN_UI = 0, DIM_TICK_MARK_BEHAVIOUR = 0, HOSTED_ARROW_HEAD_PLOTTED_SIZE = 0.0 } }),
            }.Concat(elements).ToArray());
            model["activeView"] = 1;
            // The selection holds element 2, which the label command acts on.
            model["selection"] = new JArray(2);
            return model;
        }

        [Fact]
        public void AlignmentsJobReadsStationsCurveEndsAndThePointAtAStation()
        {
            // Collects the host's log, including what the add-in prints for each alignment.
            var output = new StringWriter();
            using (var session = TestHost.Start(output, Manifest))
            {
                session.Open(Model(Road(2)));
                // The number after the colon is the station, in feet, at which the job evaluates
                // the alignment.
                Assert.Equal("1 alignments", session.Run("ALIGNMENTS:3400"));
            }
            var text = output.ToString();
            Assert.Contains("add-in Alignments: Autodesk.Revit.DB.Infrastructure.AlignmentsDBApplication started, Succeeded", text);
            Assert.Contains("alignment Main Road (Centre line) 0c9e2b6e-4a41-4f0e-8d24-0410a11e0041: stations 3280.84 to 4194.684, displayed 3280.84 to 4101.05", text);
            // The arc's ends are where the lines meet it; the displayed range cuts the last line short.
            Assert.Contains("curve ends 3280.84 Unknown|Line, 3608.924 Line|Arc, 3866.6 Arc|Line, 4101.05 Line|Unknown", text);
            // 119.16 ft (36.32 m) along the first line, on the 10 % grade: 13.632 m up.
            Assert.Contains("at station 3400: point (119.16, 0, 44.724), plan tangent (1, 0, 0), normal (0, -1, 0), profile tangent (0.995, 0.1, 0)", text);
            // A point 3 ft on and 4 ft aside: the closest station is 3 ft on, at the grade's elevation there.
            Assert.Contains("closest to (122.16, 4, 44.724): station 3403, point (122.16, 0, 45.024)", text);
        }

        [Fact]
        public void StationLabelSetLabelsEveryHundredMetresOfTheSelectedAlignment()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                session.Open(Model(Road(2)));
                // Labels go every 100 m from the start: 1000, 1100 and 1200 m give 3280.84,
                // 3608.924 and 3937.008 ft. A label at 1300 m would pass the displayed end of 1250
                // m.
                Assert.Equal("labels at 3280.84, 3608.924, 3937.008 (type Alignment Station Label Set)", session.Run("ALIGNMENT_STATION_LABELS"));
                // The recommended type is found again, not made twice.
                Assert.Equal("labels at 3280.84, 3608.924, 3937.008 (type Alignment Station Label Set)", session.Run("ALIGNMENT_STATION_LABELS"));
                // Save returns the model as JSON, so the created type, arrow and labels are read
                // back as elements.
                var saved = session.Save();
                var elements = saved["elements"];
                var type = elements.Single(e => (string)e["class"] == "SpotDimensionType" && (string)e["name"] == "Alignment Station Label Set");
                Assert.Equal(1, (int)type["parameters"]["SPOT_ELEV_STYLE_ALIGNMENT_STATION_TEXT_AS_PLUS_SIGN"]);
                Assert.Equal("STA", (string)type["parameters"]["SPOT_ELEV_STYLE_ALIGNMENT_STATION_STATION_INDICATION_TEXT"]);
                // The type's arrowhead parameter holds an element reference, and its id leads to
                // the arrow type.
                var arrow = elements.Single(e => (long)e["id"] == (long)type["parameters"]["SPOT_ELEV_STYLE_ALIGNMENT_STATION_USE_HEAVYEND_TICK_ARROWHEAD_TYPE"]["id"]);
                Assert.Equal("Heavy End Tick Mark", (string)arrow["name"]);
                Assert.Equal(1, (int)arrow["parameters"]["HOSTED_ARROW_HEAD_IS_VISIBLE_IN_UI"]);
                var labels = elements.Where(e => (string)e["class"] == "SpotDimension").ToList();
                // Two runs of three labels each.
                Assert.Equal(6, labels.Count);
                // Each label is hosted on the road, element 2. labels[1] is the second label of
                // the first run, at 1100 m: x = 100 m = 328.084 ft, and z = 10 + 10 = 20 m =
                // 65.617 ft.
                Assert.All(labels, l => Assert.Equal(2L, (long)l["parameters"]["HostId"]));
                // Each label stands at the alignment's point at its station: 100 m on, the end of the first line, on the 10 % grade.
                Assert.Equal("328.083989501312 0 65.6167979002625", (string)labels[1]["parameters"]["Point"]);
                // Only one heavy end tick type exists after both runs.
                Assert.Single(elements.Where(e => (string)e["name"] == "Heavy End Tick Mark"));
            }
        }

        [Fact]
        public void StationOutsideTheDisplayedRangeIsRefused()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                session.Open(Model(Road(2)));
                // Station 4150 is on the alignment (it ends at 4194.684) but past its displayed end.
                Assert.Equal("failed: ArgumentException: Argument is out of bounds.", session.Run("ALIGNMENTS:4150"));
            }
        }

        [Fact]
        public void OnlyAlignmentsWithAGuidInTheAlignmentsCategoryAreFound()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                // Road 2 has no GUID and road 5 is in the walls category, so only road 6 counts.
                session.Open(Model(Road(2, guid: null), Road(5, category: "OST_Walls"), Road(6, guid: "7d3f0e52-1b41-4c6e-9a70-041a11e00006")));
                Assert.Equal("1 alignments", session.Run("ALIGNMENTS"));
                // The selected element has no GUID, so the label tool gets no alignment for it.
                Assert.Equal("failed: ArgumentNullException: alignment", session.Run("ALIGNMENT_STATION_LABELS"));
            }
        }

        /// <summary>The internal creation and update that the alignments application's callers use (nothing in the repo calls them).</summary>
        [Fact]
        public void CreatedAlignmentIsFoundAndAnUpdateMovesItsDisplayedRange()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                session.Open(Model());
                var document = session.ActiveUIDocument.Document;
                // The add-in's internal types are reached by reflection from its built assembly in
                // the add-ins folder.
                var assembly = System.Reflection.Assembly.LoadFrom(Path.Combine(Host.HostSession.AddInsFolder, Manifest + ".dll"));
                var alignment = assembly.GetType("Autodesk.Revit.DB.Infrastructure.Alignment");
                var dataType = assembly.GetType("Autodesk.Revit.DB.Infrastructure.AlignmentData");
                // Builds an AlignmentData from the same road JSON. The displayed distances are
                // feet from the start station, as the asserts show: 50 becomes 3280.84 + 50.
                object Data(double start, double end)
                {
                    var data = Activator.CreateInstance(dataType);
                    dataType.GetProperty("JSON").SetValue(data, (string)Road(2)["parameters"][Entity + ":JSON"]);
                    dataType.GetProperty("DisplayedStartDistance").SetValue(data, start);
                    dataType.GetProperty("DisplayedEndDistance").SetValue(data, end);
                    return data;
                }
                // CreateAlignment and UpdateAlignment are internal static methods, so the lookup
                // needs the non-public and static flags.
                const System.Reflection.BindingFlags Internal = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
                // Both calls change the document, so they run inside one transaction that is
                // committed before the element is read.
                using (var transaction = new Autodesk.Revit.DB.Transaction(document, "Alignment"))
                {
                    transaction.Start();
                    alignment.GetMethod("CreateAlignment", Internal).Invoke(null, new[] { document, Data(0, 100) });
                    // The update moves the displayed range from 0..100 to 50..200 on the same
                    // element instead of adding a second one, as Single below requires.
                    alignment.GetMethod("UpdateAlignment", Internal).Invoke(null, new[] { document, Data(50, 200) });
                    transaction.Commit();
                }
                var shape = document.AllElements.OfType<Autodesk.Revit.DB.DirectShape>().Single();
                Assert.Equal("Main Road", shape.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.INFRASTRUCTURE_ALIGNMENT_NAME).AsString());
                Assert.Equal(1000 * FeetPerMetre + 50, shape.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.INFRASTRUCTURE_ALIGNMENT_DISPLAYED_START_STATION).AsDouble(), 6);
                Assert.Equal(1000 * FeetPerMetre + 200, shape.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.INFRASTRUCTURE_ALIGNMENT_DISPLAYED_END_STATION).AsDouble(), 6);
                Assert.False(shape.GetOptions().AllowsMove);
                // The alignment search finds the created element, so it satisfies the same GUID
                // and category rule as the model's roads.
                Assert.Equal("1 alignments", session.Run("ALIGNMENTS"));
            }
        }
    }
}

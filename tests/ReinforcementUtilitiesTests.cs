/*
 * Exercises the ReinforcementUtilities add-in: splitting rebar sets through the REBAR_SPLIT
 * command and directly through RebarInterface.SplitRebar, the bending-detail defaults, crank
 * lengths read from a bar type, and the geometry tolerance extensions. The helpers build each set
 * as JSON, find elements in a saved model, run a split in its own committed transaction and read
 * where a part's first bar lies. Together they let the split tests check bar counts and positions
 * against the original set's spacing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Host;
using Newtonsoft.Json.Linq;
using ReinforcementUtilities;
using Xunit;

namespace Tests
{
    public class ReinforcementUtilitiesTests
    {
        /// <summary>
        /// Each set's bar runs along x from x0 to x1 at height y and is repeated along +y. The
        /// extra parameters are merged over the layout defaults, so a caller can add or replace any
        /// of them.
        /// </summary>
        private static JObject Rebar(long id, string layout, int bars, double y, object parameters = null, double x0 = 0.0, double x1 = 10.0)
        {
            var item = JObject.FromObject(new { id, @class = "Rebar", category = "OST_Rebar", name = "Bars " + id, points = new[] { new[] { x0, y, 0.0 }, new[] { x1, y, 0.0 } } });
            var values = JObject.FromObject(new { LayoutRule = layout, NumberOfBarPositions = bars, DistributionDirection = "0,1,0" });
            values.Merge(parameters == null ? new JObject() : JObject.FromObject(parameters));
            item["parameters"] = values;
            return item;
        }

        /// <summary>
        /// Returns null when the id is gone, which is how a split set is shown to be deleted from
        /// the saved model.
        /// </summary>
        private static JToken Element(JObject model, long id) => model["elements"].SingleOrDefault(e => (long)e["id"] == id);

        /// <summary>
        /// The indices go into a set, so their order and any repeats don't matter.
        /// </summary>
        private static IList<ElementId> Split(HostSession session, long id, params int[] indices)
        {
            var document = session.ActiveUIDocument.Document;
            using (var transaction = new Transaction(document, "Split"))
            {
                transaction.Start();
                var ids = ReinforcementUtils.RebarInterface.SplitRebar(document, new ElementId(id), new HashSet<int>(indices), false, false);
                // Committing keeps the parts in the document, where the caller reads their bar
                // counts and positions.
                transaction.Commit();
                return ids;
            }
        }

        private static double FirstBarY(Document document, ElementId id) => ((Rebar)document.GetElement(id)).BarCurve.GetEndPoint(0).Y;

        [Fact]
        public void TheHostSplitsTheSelectedSetAndHandsItsDependentsToTheParts()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "ReinforcementUtilities"))
            {
                // Worked: 6 bars over an array length of 5 lie 1 apart, at y 0 to 5. Splitting
                // after bar 2 gives a left part of bars 0–2 and a right part of bars 3–5 starting
                // at y 3, where the excluded bar 4 becomes bar 1.
                var model = TestHost.Model(
                    Rebar(10, "FixedNumber", 6, 0.0, new { ArrayLength = 5.0, ExcludedBars = "4" }),
                    Rebar(11, "Single", 1, 5.0),
                    JObject.FromObject(new { id = 21, @class = "Element", name = "Tag", parameters = new { TaggedElementId = new { id = 10 } } }));
                // The second element is set 11, held to the out-of-plane extent of set 10, so the
                // split has to move that constraint onto a part.
                model["elements"][1]["parameters"]["Constraint.RebarPlane"] = "ToOtherRebar;10;OutOfPlaneExtent;1;0;0";
                model["selection"] = new JArray(10);
                session.Open(model);
                // The number after the command is the split index, the same 2 that appears in the
                // host's log line.
                Assert.Equal("sets 22 (3 bars), 23 (3 bars)", session.Run("REBAR_SPLIT:2"));
                var saved = session.Save();
                Assert.Null(Element(saved, 10));
                // The right part starts at the original's fourth bar, and the original's fifth bar stays out.
                Assert.Equal(3.0, (double)Element(saved, 23)["points"][0][1]);
                Assert.Equal("1", (string)Element(saved, 23)["parameters"]["ExcludedBars"]);
                Assert.Null(Element(saved, 22)["parameters"]["ExcludedBars"]);
                // The bar held to the original's far side is held to the right part's; the tag goes to the left part.
                Assert.Equal("ToOtherRebar;23;OutOfPlaneExtent;1;0;0", (string)Element(saved, 11)["parameters"]["Constraint.RebarPlane"]);
                Assert.Equal(22L, (long)Element(saved, 21)["parameters"]["TaggedElementId"]["id"]);
            }
            Assert.Contains("host: splits rebar set 10 at bars 2", output.ToString());
        }

        [Fact]
        public void SplittingTheWholeSpliceChainCutsEverySetAndSplicesThePartsAgain()
        {
            using (var session = TestHost.Start(new StringWriter(), "ReinforcementUtilities"))
            {
                // Worked: sets 30 and 31 meet at x 10, and each has 4 bars 1 apart at y 0 to 3.
                // Splitting after bar 1 leaves 2 bars on each side, so the right side starts at y
                // 2, which is where the new splice between 42 and 44 sits at x 10.
                var model = TestHost.Model(
                    Rebar(30, "NumberWithSpacing", 4, 0.0, new { MaxSpacing = 1.0, SpliceAtEnd = "31;40;Middle;0" }),
                    Rebar(31, "NumberWithSpacing", 4, 0.0, new { MaxSpacing = 1.0, SpliceAtStart = "30;40;Upper;0" }, 10.0, 20.0),
                    JObject.FromObject(new { id = 40, @class = "Element", category = "OST_Splices", name = "Lap" }));
                model["selection"] = new JArray(31);
                session.Open(model);
                // Only set 31 is selected, yet set 30, which is spliced to it, is split as well.
                Assert.Equal("sets 41 (2 bars), 43 (2 bars), 42 (2 bars), 44 (2 bars)", session.Run("REBAR_SPLIT:1:chain:constrain"));
                var document = session.ActiveUIDocument.Document;
                Assert.Null(document.GetElement(new ElementId(30)));
                Assert.Null(document.GetElement(new ElementId(31)));
                // Each side is a chain of two sets again, spliced where the original sets met, with the recorded splice's type and position.
                Assert.Equal(new long[] { 42, 44 }, RebarSpliceUtils.GetSpliceChain((Rebar)document.GetElement(new ElementId(44))).Select(id => id.Value));
                var splice = ((Rebar)document.GetElement(new ElementId(42))).GetRebarSplice(1);
                Assert.Equal(new XYZ(10.0, 2.0, 0.0).ToString(), splice.GetRebarSpliceGeometry().SpliceOrigin.ToString());
                // Middle is the position recorded on set 30's end, not the Upper recorded on set
                // 31's start.
                Assert.Equal(RebarSplicePosition.Middle, splice.SplicePosition);
                Assert.Equal(2.0, FirstBarY(document, new ElementId(42)));
                // The right side's first set is held to the left side's far extent.
                var constraint = ((Rebar)document.GetElement(new ElementId(42))).GetRebarConstraintsManager().GetAllConstrainedHandles().Single();
                Assert.Equal(RebarHandleType.RebarPlane, constraint.GetHandleType());
            }
        }

        [Fact]
        public void SplitsAtSeveralBarsCountEachIndexOnTheOriginalSet()
        {
            using (var session = TestHost.Start(new StringWriter(), "ReinforcementUtilities"))
            {
                // Worked: 7 bars 0.5 apart lie at y 0 to 3. Cutting after bars 1 and 4 gives parts
                // of bars 0–1, 2–4 and 5–6: 2, 3 and 2 bars, starting at y 0, 1.0 and 2.5.
                session.Open(TestHost.Model(Rebar(10, "NumberWithSpacing", 7, 0.0, new { MaxSpacing = 0.5 })));
                var document = session.ActiveUIDocument.Document;
                var ids = Split(session, 10, 4, 1);
                Assert.Equal(new[] { 2, 3, 2 }, ids.Select(id => ((Rebar)document.GetElement(id)).NumberOfBarPositions));
                Assert.Equal(new[] { 0.0, 1.0, 2.5 }, ids.Select(id => FirstBarY(document, id)));
            }
        }

        [Fact]
        public void ASetIsKeptWholeWhenNoBarWouldBeLeftAfterTheSplitAndASingleBarIsNotSplit()
        {
            using (var session = TestHost.Start(new StringWriter(), "ReinforcementUtilities"))
            {
                session.Open(TestHost.Model(Rebar(10, "FixedNumber", 4, 0.0, new { ArrayLength = 3.0 }), Rebar(11, "Single", 1, 5.0)));
                var document = session.ActiveUIDocument.Document;
                // Index 3 is the last of 4 bars, so the split would leave an empty part; the set
                // instead keeps its id and all 4 bars.
                Assert.Equal(new long[] { 10 }, Split(session, 10, 3).Select(id => id.Value));
                Assert.Equal(4, ((Rebar)document.GetElement(new ElementId(10))).NumberOfBarPositions);
                // A single bar is not cut, and the result is an empty list rather than the bar's
                // own id.
                Assert.Empty(Split(session, 11, 0));
                // A first bar split off alone becomes a single bar.
                var ids = Split(session, 10, 0);
                Assert.Equal(RebarLayoutRule.Single, ((Rebar)document.GetElement(ids[0])).LayoutRule);
                Assert.Equal(3, ((Rebar)document.GetElement(ids[1])).NumberOfBarPositions);
            }
        }

        [Fact]
        public void BendingDetailDefaultsTakeTheFirstTypeOfEachStyleAndFixedOffsets()
        {
            // There are two linear types and one angular type but no radial type, so the radial
            // default stays invalid.
            var document = ModelFile.Open(TestHost.Model(
                JObject.FromObject(new { id = 60, @class = "DimensionType", name = "Linear", parameters = new { StyleType = "Linear" } }),
                JObject.FromObject(new { id = 61, @class = "DimensionType", name = "Angular", parameters = new { StyleType = "Angular" } }),
                JObject.FromObject(new { id = 62, @class = "DimensionType", name = "Linear 2", parameters = new { StyleType = "Linear" } })), new Autodesk.Revit.ApplicationServices.Application()).Document;
            var properties = BendingDetailPropertiesWrapper.CreateBBDProperties(document, true);
            Assert.Equal(60L, properties.SegmentLengthDimensionTypeId.Value);
            Assert.Equal(61L, properties.AngularDimensionTypeId.Value);
            Assert.Equal(ElementId.InvalidElementId, properties.RadialDimensionTypeId);
            // Offsets are stored in feet; multiplied by 304.8 they give 2 mm and 5 mm.
            Assert.Equal(2.0, properties.SegmentLengthDimensionsOffset * 304.8, 9);
            Assert.Equal(5.0, properties.AngularDimensionsOffset * 304.8, 9);
            Assert.Equal(new ElementId(BuiltInCategory.OST_Lines), properties.LineStyleId);
            // Aligned dimensions are looked for among the linear types; a style with no type gives none.
            Assert.Equal(new long[] { 60, 62 }, document.GetAvailableDiemsnionTypes(DimensionStyleType.Aligned).Select(id => id.Value));
            // A style with no types gives null, not an empty list.
            Assert.Null(document.GetAvailableDiemsnionTypes(DimensionStyleType.Diameter));
            // With false, the segment-length type is left invalid even though linear types exist.
            Assert.Equal(ElementId.InvalidElementId, BendingDetailPropertiesWrapper.CreateBBDProperties(document, false).SegmentLengthDimensionTypeId);
            // The radial type is missing for radial bends.
            Assert.NotEmpty(BendingDetailPropertiesWrapper.validateBBDProperties(properties, null));
        }

        [Fact]
        public void CrankLengthsAreReadFromTheBarTypeOfTheSetsCrank()
        {
            // Worked: the crank is 12 × 0.05 = 0.6 long and its bend takes ratio 6 × offset 0.05 =
            // 0.3, leaving a straight part of 0.3. The lengths are read at end 1, the end the
            // crank is set on here.
            var document = ModelFile.Open(TestHost.Model(
                Rebar(10, "Single", 1, 0.0, new { CrankAtEnd = new { id = 41 }, BarTypeId = new { id = 50 } }),
                JObject.FromObject(new { id = 41, @class = "Element", category = "OST_Cranks", name = "Crank", parameters = new { CrankRatio = 6.0, CrankOffsetMultiplier = 1.0, CrankLengthMultiplier = 12.0 } }),
                JObject.FromObject(new { id = 50, @class = "RebarBarType", name = "16M", parameters = new { BarNominalDiameter = 0.05 } })), new Autodesk.Revit.ApplicationServices.Application()).Document;
            var rebar = document.GetElement(new ElementId(10));
            Assert.Equal(0.6, ReinfUtilitiesWrapper.GetCrankLength(rebar, 1), 9);
            Assert.Equal(0.3, ReinfUtilitiesWrapper.GetCrankStraightLength(rebar, 1), 9);
        }

        [Fact]
        public void VectorAndNumberComparisonsUseTheirTolerances()
        {
            // Parallelism ignores direction and a deviation of 0.0001.
            Assert.True(new XYZ(1, 0, 0).IsParallelTo(new XYZ(-2, 0.0001, 0)));
            // A zero vector counts as parallel to nothing.
            Assert.False(new XYZ(1, 0, 0).IsParallelTo(XYZ.Zero));
            Assert.False(new XYZ(1, 0.01, 0).IsOrthogonalTo(new XYZ(1, 0, 0)));
            // IsParallelApproxTo returns -1 for opposite directions rather than a bool.
            Assert.Equal(-1, new XYZ(0, 0, 1).IsParallelApproxTo(new XYZ(0, 0, -3)));
            // The two values differ by less than the tolerance, so neither counts as strictly less
            // than the other.
            Assert.False(1000.0.isStrictlyLessThan(1000.0000001));
            Assert.True(999.0.isStrictlyLessThan(1000.0));
            // A line along the plane's normal meets it at the origin's height; one lying in it never does.
            var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, 2));
            Assert.Equal(new XYZ(1, 1, 2).ToString(), plane.IntersectWithLine(Line.CreateBound(new XYZ(1, 1, 0), new XYZ(1, 1, 5))).ToString());
            Assert.Null(plane.IntersectWithLine(Line.CreateBound(new XYZ(0, 0, 2), new XYZ(1, 0, 2))));
            // A quarter turn of a box turns its extents.
            var outline = new Outline(XYZ.Zero, new XYZ(2, 1, 1));
            // Worked: the 2 × 1 box turned a quarter turn about z spans x from −1 to 0 and y from
            // 0 to 2, so its height in XY is 2.
            outline.Transform(Transform.CreateRotation(XYZ.BasisZ, System.Math.PI / 2));
            Assert.Equal(-1.0, outline.MinimumPoint.X, 9);
            Assert.Equal(2.0, outline.getHeightInXY(), 9);
        }
    }
}

/*
 * Runs the free-form rebar add-in on a one-element box beam and a rebar set whose parameters carry
 * the server id, layout rule, bar count, spacing and face constraints. Set builds the set element,
 * and Regenerate opens both in a fresh session with the set selected, runs the rebar command and
 * reads the bars back from the saved set's Bars parameter. The tests compare bar x coordinates,
 * the number of points per stirrup and the failure messages. The trim tests feed saved bars into a
 * second session to show that trimming gives the same result there.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class FreeFormRebarTests
    {
        /// <summary>
        /// Server ids written into the set's ServerId parameter, choosing longitudinal or
        /// transversal bars.
        /// </summary>
        private const string Longitudinal = "88E37C6B-3AD6-4DE3-A610-FCADCBB3021C";
        private const string Transversal = "78CE2A95-71E7-4FE2-96EE-A38554320EA6";

        // The beam's box solid: faces 0 bottom, 1 top, 2 back (y = 1), 3 end (x = 10), 4 front (y = 0), 5 start (x = 0).
        private static JObject Beam() => JObject.FromObject(new
        {
            id = 2, @class = "Element", category = "OST_GenericModel", name = "Beam", parameters = new { BoxMin = "0;0;0", BoxMax = "10;1;2" },
        });

        /// <summary>
        /// constraints[i] becomes parameter Constraint.i, and a null entry is skipped without
        /// shifting the later tags: null, "2:5", "2:3" gives Constraint.1 and Constraint.2 and no
        /// Constraint.0.
        /// </summary>
        private static JObject Set(string server, string layoutRule, int bars, double spacing, params string[] constraints)
        {
            var parameters = new JObject
            {
                ["ServerId"] = server, ["LayoutRule"] = layoutRule, ["BarsNumber"] = bars, ["Spacing"] = spacing,
                ["BarDiameter"] = 0.04, ["BendingRadius"] = 0.1, ["Bars"] = "",
            };
            for (int tag = 0; tag < constraints.Length; tag++)
            {
                if (constraints[tag] != null) parameters["Constraint." + tag] = constraints[tag];
            }
            // Id 3 is fixed because the helpers select element 3 and read back the saved element
            // with that id.
            return new JObject { ["id"] = 3, ["class"] = "Element", ["category"] = "OST_Rebar", ["name"] = "Set", ["parameters"] = parameters };
        }

        private static string Regenerate(StringWriter output, JObject set, out string[] bars)
        {
            using (var session = TestHost.Start(output, "FreeFormRebar"))
            {
                var model = TestHost.Model(Beam(), set);
                // new JArray(3) is an array holding the single id 3, which selects the set.
                model["selection"] = new JArray(3);
                session.Open(model);
                var result = session.Run("REBAR_FREE_FORM");
                // Bars is read from the saved model, so the test sees what was written to the
                // document and not only the command's message.
                var saved = (string)session.Save()["elements"].Single(e => (long)e["id"] == 3)["parameters"]["Bars"];
                // An empty parameter means no bars; otherwise bars are split on '|' and trimmed,
                // which undoes the " | " join the trim test writes back.
                bars = saved.Length == 0 ? new string[0] : saved.Split('|').Select(bar => bar.Trim()).ToArray();
                return result;
            }
        }

        [Fact]
        public void SingleLongitudinalBarLiesWhereTheHostFaceMeetsTheStartFace()
        {
            var output = new StringWriter();
            // Constraint 0 is face 1 (top), constraint 1 is face 5 (start) and constraint 2 is
            // face 3 (end), all on element 2, so the single bar runs along y at x = 0 and z = 2.
            var result = Regenerate(output, Set(Longitudinal, "Single", 1, 0.5, "2:1", "2:5", "2:3"), out var bars);
            Assert.StartsWith("1 bars", result);
            Assert.Equal("(0.000000000, 1.000000000, 2.000000000)-(0.000000000, 0.000000000, 2.000000000)", Assert.Single(bars));
            Assert.EndsWith("handles: Host Surface, Start Surface, End Surface", result);
            // Both servers are registered even though this set uses only the longitudinal one.
            Assert.Contains("adds server Free-form longitudinal reinforcement to RebarUpdateService", output.ToString());
            Assert.Contains("adds server Free-form transversal reinforcement to RebarUpdateService", output.ToString());
        }

        [Fact]
        public void FixedNumberOfLongitudinalBarsSpreadsFromTheStartFaceToTheEndFace()
        {
            Regenerate(new StringWriter(), Set(Longitudinal, "FixedNumber", 3, 0.5, "2:1", "2:5", "2:3"), out var bars);
            // Substring(1, IndexOf(',') - 1) takes the x coordinate after the opening parenthesis;
            // three bars from x = 0 to x = 10 land at 0, 5 and 10.
            Assert.Equal(new[] { "0.000000000", "5.000000000", "10.000000000" }, bars.Select(bar => bar.Substring(1, bar.IndexOf(',') - 1)));
            // Every bar ends at z = 2, on the top face.
            Assert.All(bars, bar => Assert.EndsWith("2.000000000)", bar));
        }

        [Fact]
        public void TrimExtendKeepsLongitudinalBarsThatReachTheStartAndEndFaces()
        {
            // The bars are generated, saved, and the saved set is trimmed and extended in a later session.
            var generated = Regenerate(new StringWriter(), Set(Longitudinal, "FixedNumber", 3, 0.5, "2:1", "2:5", "2:3"), out var bars);
            // Built anew with the same parameters so the saved bars can be put into it for the
            // second session.
            var set = Set(Longitudinal, "FixedNumber", 3, 0.5, "2:1", "2:5", "2:3");
            // Joined with " | ", which Regenerate's split and trim undo.
            set["parameters"]["Bars"] = string.Join(" | ", bars);
            using (var session = TestHost.Start(new StringWriter(), "FreeFormRebar"))
            {
                var model = TestHost.Model(Beam(), set);
                model["selection"] = new JArray(3);
                session.Open(model);
                var trimmed = session.Run("REBAR_FREE_FORM:trim");
                Assert.StartsWith("3 bars", trimmed);
                // Trimming bars that already reach the start and end faces gives the same message
                // as generating them did.
                Assert.Equal(generated, trimmed);
            }
        }

        [Fact]
        public void LongitudinalSetWithoutHostFacesFails()
        {
            // A null first entry leaves Constraint.0, the host faces, unset.
            var result = Regenerate(new StringWriter(), Set(Longitudinal, "Single", 1, 0.5, null, "2:5", "2:3"), out var bars);
            Assert.Equal("failed: No host faces are selected.", result);
            // The failed run leaves Bars empty, so Regenerate returns no bars.
            Assert.Empty(bars);
        }

        [Fact]
        public void TransversalStirrupsWrapTheHostAlongThePathAtMostTheSpacingApart()
        {
            // Host faces, the two faces whose meeting edge is the path, start, end and orientation faces.
            var result = Regenerate(new StringWriter(), Set(Transversal, "MaximumSpacing", 1, 4.0, "2:0,2:1,2:2,2:4", "2:1", "2:2", "2:5", "2:3", "2:5"), out var bars);
            // At most 4 apart over a length of 10 needs at least 3 gaps, so 4 stirrups, with the
            // gap shrinking to 10/3.
            Assert.StartsWith("4 bars", result);
            Assert.Equal(new[] { "0.000000000", "3.333333333", "6.666666667", "10.000000000" }, bars.Select(bar => bar.Substring(1, bar.IndexOf(',') - 1)));
            foreach (var bar in bars)
            {
                // Splitting on ")-(" inside a segment and on ") (" between segments leaves two
                // points per segment, so four sides give eight pieces.
                var segments = bar.Split(new[] { ")-(", ") (" }, System.StringSplitOptions.None);
                // Four sides, closed: it ends where it starts.
                Assert.Equal(8, segments.Length);
                // Strips the outer parentheses from the first and last pieces; equal points show
                // the loop closes.
                Assert.Equal(segments[0].TrimStart('('), segments[7].TrimEnd(')'));
            }
        }

        [Fact]
        public void TransversalStirrupsAreTrimmedInTheRunThatMadeThemAndInALaterOne()
        {
            var set = Set(Transversal, "MaximumSpacing", 1, 4.0, "2:0,2:1,2:2,2:4", "2:1", "2:2", "2:5", "2:3", "2:5");
            using (var session = TestHost.Start(new StringWriter(), "FreeFormRebar"))
            {
                var model = TestHost.Model(Beam(), set);
                model["selection"] = new JArray(3);
                session.Open(model);
                // Generates the stirrups in this session, and the trim that follows works on them
                // with no save in between.
                Assert.StartsWith("4 bars", session.Run("REBAR_FREE_FORM"));
                var trimmed = session.Run("REBAR_FREE_FORM:trim");
                Assert.StartsWith("4 bars", trimmed);
                // The saved set element, carrying Bars and TerminationNormals, is reused as it
                // stands in the model for the later session.
                set = (JObject)session.Save()["elements"].Single(e => (long)e["id"] == 3);
                // The normals the server set at each stirrup's ends are kept with its bars.
                Assert.StartsWith("(-1.000000000, 0.000000000, 0.000000000);(-1.000000000, 0.000000000, 0.000000000) | ", (string)set["parameters"]["TerminationNormals"]);
                using (var later = TestHost.Start(new StringWriter(), "FreeFormRebar"))
                {
                    model = TestHost.Model(Beam(), set);
                    model["selection"] = new JArray(3);
                    later.Open(model);
                    // The later session trims from the saved bars and normals alone and has to
                    // report the same as the trim in the first session.
                    Assert.Equal(trimmed, later.Run("REBAR_FREE_FORM:trim"));
                }
            }
        }

        [Fact]
        public void TransversalSetWithoutOrientationFaceFails()
        {
            // Only five constraints are given, so the sixth, the orientation face, is missing.
            var result = Regenerate(new StringWriter(), Set(Transversal, "MaximumSpacing", 1, 4.0, "2:0,2:1,2:2,2:4", "2:1", "2:2", "2:5", "2:3"), out _);
            Assert.Equal("failed: No orientation face is selected.", result);
        }
    }
}

/*
 * Runs the AlignMultipleAnnotations add-in in a test host on a JSON model whose active view is
 * element 1 and whose selection is the given notes, then checks the saved notes' points. Each
 * note's point is its top-left corner: x is its left edge and y its top edge, and the note spans
 * Width to the right and Height downward, which the expected numbers below bear out. Commands
 * answer "executed" or "disabled", and a run that moves nothing prints "no changes".
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class AlignMultipleAnnotationsTests
    {
        private static JObject View(long id) => JObject.FromObject(new { id, @class = "View", category = "OST_Views", name = "Level 1" });

        private static JObject Note(long id, double x, double y, double width, double height) => JObject.FromObject(new
        {
            id, @class = "TextNote", category = "OST_TextNotes", name = "N" + id,
            parameters = new { Width = width, Height = height }, points = new[] { new[] { x, y, 0.0 } },
        });

        /// <summary>
        /// The selection holds only the passed elements, not the view, so every selected element
        /// here is a note.
        /// </summary>
        private static JObject Run(string command, params JObject[] elements)
        {
            using (var session = TestHost.Start(new StringWriter(), "AlignMultipleAnnotations"))
            {
                var model = TestHost.Model(new[] { View(1) }.Concat(elements).ToArray());
                model["activeView"] = 1;
                model["selection"] = new JArray(elements.Select(e => e["id"]));
                session.Open(model);
                Assert.Equal("executed", session.Run(command));
                return session.Save();
            }
        }

        /// <summary>
        /// Reads axis 0 (x) or axis 1 (y) of each text note's first point, in the model's element
        /// order, so the results line up with the order of the arguments.
        /// </summary>
        private static double[] Points(JObject model, int axis) =>
            model["elements"].Where(e => (string)e["class"] == "TextNote").Select(e => (double)e["points"][0][axis]).ToArray();

        [Fact]
        public void LeftAlignMovesEveryNoteToTheLeftmostEdge()
        {
            // Left edges 1, 3 and 2 all move to 1, and y is untouched.
            var saved = Run("ID_TEXTNOTE_LEFT_ALIGN", Note(2, 1.0, 10.0, 2.0, 1.0), Note(3, 3.0, 8.0, 4.0, 1.0), Note(4, 2.0, 2.0, 1.0, 2.0));
            Assert.Equal(new[] { 1.0, 1.0, 1.0 }, Points(saved, 0));
            Assert.Equal(new[] { 10.0, 8.0, 2.0 }, Points(saved, 1));
        }

        [Fact]
        public void CentreAlignUsesTheMidpointOfTheOutermostCentres()
        {
            // Centres 1, 5 and 4 give a line at 3.
            var saved = Run("ID_TEXTNOTE_CENTER_HOR_ALIGN", Note(2, 0.0, 0.0, 2.0, 1.0), Note(3, 4.0, 3.0, 2.0, 1.0), Note(4, 3.0, 6.0, 2.0, 1.0));
            // x is the left edge, so a centre at 3 with width 2 puts each note at 2.
            Assert.Equal(new[] { 2.0, 2.0, 2.0 }, Points(saved, 0));
        }

        [Fact]
        public void TopAlignTakesTheHighestEdge()
        {
            var saved = Run("ID_TEXTNOTE_TOP_ALIGN", Note(2, 0.0, 5.0, 2.0, 1.0), Note(3, 4.0, 7.0, 2.0, 3.0));
            // Tops 5 and 7, so both go to 7 even though the second note is taller.
            Assert.Equal(new[] { 7.0, 7.0 }, Points(saved, 1));
        }

        [Fact]
        public void VerticalDistributeMakesEqualGapsAndKeepsTheOuterNotes()
        {
            // Extents [0,2], [7,8] and [9,10]: span 10, summed extent 4, gap 3, so the middle note's bottom goes to 5.
            var saved = Run("ID_TEXTNOTE_VERT_DISTRIBUTE", Note(2, 1.0, 10.0, 2.0, 1.0), Note(3, 3.0, 8.0, 4.0, 1.0), Note(4, 2.0, 2.0, 1.0, 2.0));
            Assert.Equal(new[] { 10.0, 6.0, 2.0 }, Points(saved, 1));
            // Distributing vertically leaves every x where it was.
            Assert.Equal(new[] { 1.0, 3.0, 2.0 }, Points(saved, 0));
        }

        [Fact]
        public void AlignChangesNothingWhenASelectedElementIsNoAnnotation()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "AlignMultipleAnnotations"))
            {
                var model = TestHost.Model(View(1), Note(2, 1.0, 1.0, 1.0, 1.0), Note(3, 5.0, 1.0, 1.0, 1.0));
                model["activeView"] = 1;
                // The selection includes view 1, which is no annotation, so the command runs but
                // moves nothing.
                model["selection"] = new JArray(1, 2, 3);
                session.Open(model);
                Assert.Equal("executed", session.Run("ID_TEXTNOTE_RIGHT_ALIGN"));
                session.Save();
            }
            Assert.Contains("no changes", output.ToString());
        }

        [Fact]
        public void AlignWithNothingSelectedChangesNothing()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "AlignMultipleAnnotations"))
            {
                var model = TestHost.Model(View(1), Note(2, 1.0, 1.0, 1.0, 1.0));
                model["activeView"] = 1;
                session.Open(model);
                Assert.Equal("executed", session.Run("ID_TEXTNOTE_LEFT_ALIGN"));
                session.Save();
            }
            Assert.Contains("no changes", output.ToString());
        }

        [Fact]
        public void DistributeIsDisabledWithFewerThanThreeSelected()
        {
            using (var session = TestHost.Start(new StringWriter(), "AlignMultipleAnnotations"))
            {
                var model = TestHost.Model(View(1), Note(2, 1.0, 1.0, 1.0, 1.0), Note(3, 5.0, 9.0, 1.0, 1.0));
                model["activeView"] = 1;
                model["selection"] = new JArray(2, 3);
                session.Open(model);
                // Two notes are fewer than the three a distribution needs, so the command answers
                // disabled.
                Assert.Equal("disabled", session.Run("ID_TEXTNOTE_HOR_DISTRIBUTE"));
            }
        }
    }
}

/*
 * Runs the BendingDetailsUI add-in in a model whose active view is a bending detail schedule. It
 * checks how far each command gets before its WPF dialog, which can't load here, stops it. The
 * host's log shows the server the add-in registers and the field edit handed to that server.
 * OffsetValidationClass is checked directly: its indexer returns an error message for a bad offset
 * and null for a valid one.
 */
using System.IO;
using System.Linq;
using BendingDetailsUI.Dialog;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class BendingDetailsUITests
    {
        private static JObject Model()
        {
            // Schedule 70 is the active view that the field edit acts on.
            var model = TestHost.Model(JObject.FromObject(new { id = 70, @class = "ViewSchedule", name = "Bending Detail Schedule" }));
            model["activeView"] = 70;
            return model;
        }

        [Fact]
        public void TheHostHandsABendingDetailFieldToTheAddInsDialog()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "BendingDetailsUI"))
            {
                session.Open(Model());
                // The settings dialog is a WPF window, which Mono can't load: the job ends there.
                Assert.Contains("PresentationFramework", session.Run("BENDING_DETAIL_FIELD_PROPERTIES"));
                // Saving after the failed dialog records no changes in the log.
                session.Save();
            }
            Assert.Contains("adds server BBD DetailBars Shared Parameters to CustomFieldEditPropertiesService", output.ToString());
            Assert.Contains("host: edits the bending detail field of Bending Detail Schedule with BBD DetailBars Shared Parameters", output.ToString());
            Assert.Contains("no changes", output.ToString());
        }

        [Fact]
        public void TheDrawLinesCommandRunsUpToItsDialog()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "BendingDetailsUI"))
            {
                session.Open(Model());
                Assert.Contains("PresentationFramework", session.Run("ID_DEBUG_DRAW_LINES"));
            }
            Assert.Contains("binds command ID_DEBUG_DRAW_LINES", output.ToString());
        }

        [Fact]
        public void OffsetsMustParseAsLengthsAndNotBeNegative()
        {
            using (var session = TestHost.Start(new StringWriter(), "BendingDetailsUI"))
            {
                var document = session.Open(Model()).Document;
                // The first offset is negative and the second is a valid length. Each is checked
                // by its property name.
                var validation = new OffsetValidationClass(document, "-2", "3 mm");
                Assert.Equal("Define the value for the positive offset", validation[nameof(OffsetValidationClass.OffsetDimColumnName)]);
                Assert.Null(validation[nameof(OffsetValidationClass.OffsetAngularColumnName)]);
                // Text that doesn't parse as a length gives a different message than a negative
                // value does.
                validation.OffsetAngularColumnName = "three";
                Assert.Contains("not a valid value", validation[nameof(OffsetValidationClass.OffsetAngularColumnName)]);
            }
        }
    }
}

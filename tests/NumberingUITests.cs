/*
 * Tests the numbering add-in's two commands and the classes behind its dialogs against a JSON
 * model. The model has four walls and a door, plus schema 100, which partitions walls by Level and
 * writes ALL_MODEL_MARK with a "W-" prefix. Open loads that model into a fresh document. Template
 * rebuilds a NumberingTemplateInfo from the document's only schema settings. Run starts a host
 * session with the add-in, selects walls 10 and 12, can mark the document read-only, runs one job
 * and returns its result text. Run turns on the debug mode only for the length of that call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.NumberingUI;
using Autodesk.NumberingUI.GUI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Host;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Part 057, the numbering templates. Both commands end in WPF windows, which Mono can't load: the host reports them
    /// failed, and the windows' work is followed through the classes they show (templates, parameter sources, references).
    /// </summary>
    public class NumberingUITests
    {
        private const string Manifest = "Autodesk.NumberingUI";
        /// <summary>
        /// Without this debug mode, the templates command is not known to the host.
        /// </summary>
        private const string DebugMode = "EnableParametricNumberingSystem";

        /// <summary>
        /// A null number means the element is not numbered: its mark is empty and it has no schema
        /// number. For example, Element(10, "OST_Walls", "L1", 1, "1h") gets the mark "W-1", schema
        /// number 1 and Fire Rating "1h".
        /// </summary>
        private static JObject Element(long id, string category, string level, object number = null, string fireRating = null)
        {
            var parameters = new JObject { ["Level"] = level, ["ALL_MODEL_MARK"] = number == null ? string.Empty : "W-" + number };
            if (number != null) parameters["NumberingSchema 100 number"] = JToken.FromObject(number);
            if (fireRating != null) parameters["Fire Rating"] = fireRating;
            return new JObject { ["id"] = id, ["class"] = "Element", ["category"] = category, ["name"] = "E" + id, ["parameters"] = parameters };
        }

        // Walls numbered per level by schema 100 (L1: 1 and 3, L2: 1), a wall not numbered yet, and a door.
        private static JObject Model() => TestHost.Model(
            JObject.FromObject(new { id = 1, @class = "ParameterElement", name = "Level" }),
            JObject.FromObject(new { id = 2, @class = "ParameterElement", name = "Fire Rating" }),
            Element(10, "OST_Walls", "L1", 1, "1h"), Element(11, "OST_Walls", "L1", 3, "2h"), Element(12, "OST_Walls", "L2", 1, "1h"),
            Element(13, "OST_Walls", "L2"), Element(20, "OST_Doors", "L1"),
            JObject.FromObject(new { id = 100, @class = "NumberingSchema", name = "Walls by level", parameters = new {
                Enabled = 1, Priority = 0, Categories = "-2000097", OutputParameter = "-1000099:Native", PartitioningParameters = "1:Native",
                MinimumNumberOfDigits = 1, FirstNumberFormatting = "DoNotFormatFirstNumber", Label = "-1000099:Native\tW-\t1\t\t" } }));

        /// <summary>
        /// Each call uses a new Application and a new document, so changes made in one test do not
        /// reach another.
        /// </summary>
        private static Document Open() => ModelFile.Open(Model(), new Application()).Document;

        /// <summary>A template as the numbering dialog reads it from the document's schema settings.</summary>
        private static NumberingTemplateInfo Template(Document document)
        {
            // Single requires the model to hold exactly one schema and throws otherwise.
            var settings = NumberingSchema.GetAllAdvancedNumberingSchemaSettingsForADocument(document).Single();
            return new NumberingTemplateInfo(document, NumberingSchema.GetNumberingSchema(document, settings.Name), settings.Name,
                settings.GetCategories().Select(id => (BuiltInCategory)id.Value).ToList(), settings.GetNumberingOutputParameter(),
                settings.GetMatchingParameters(), settings.GetPartitioningParameters(), settings.Enabled, settings.Priority, settings.MatchGeometry,
                new Dictionary<BuiltInCategory, bool>(), settings.GetFormatting());
        }

        private static string Run(string job, bool debugMode, bool readOnly = false)
        {
            // DebugModes is shared by every Application. It is cleared in the finally block so
            // that the mode cannot leak into later tests, even if the run throws.
            if (debugMode) Application.DebugModes.Add(DebugMode);
            try
            {
                using (var session = TestHost.Start(new StringWriter(), Manifest))
                {
                    var model = Model();
                    // Walls 10 and 12 are both numbered, one on L1 and one on L2.
                    model["selection"] = new JArray(10, 12);
                    session.Open(model).Document.IsReadOnly = readOnly;
                    return session.Run(job);
                }
            }
            finally
            {
                Application.DebugModes.Remove(DebugMode);
            }
        }

        [Fact]
        public void TheTemplatesCommandOpensItsDialogOnlyUnderTheDebugMode()
        {
            Assert.Equal("unknown job", Run("ID_NUMBERING_OPTIONS", false));
            // With the debug mode on, the result names the WPF assembly that failed to load. On a
            // read-only document, the command reports "disabled" instead.
            Assert.Contains("PresentationFramework", Run("ID_NUMBERING_OPTIONS", true));
            Assert.Equal("disabled", Run("ID_NUMBERING_OPTIONS", true, readOnly: true));
        }

        [Fact]
        public void ThePartitionCommandOpensItsDialogForTheSelectedNumberedElements()
        {
            Assert.Contains("PresentationFramework", Run("ID_NUMBERING_PARTITION_OPTIONS", true));
            Assert.Equal("disabled", Run("ID_NUMBERING_PARTITION_OPTIONS", true, readOnly: true));
            // What the dialog lists: one row a schema and partition of the selection.
            var document = Open();
            // Four walls go in, but only two rows come out, one for each level. Walls 10 and 11
            // share the L1 row.
            var rows = Utilities.GetFilteredReferencesInfos(document, new[] { 10L, 11L, 12L, 13L }.Select(id => new Reference(document.GetElement(new ElementId(id)))).ToList());
            Assert.Equal(new[] { "L1", "L2" }, rows.Select(r => r.PartitionName));
            Assert.All(rows, r => Assert.Equal("Walls by level", r.NumberingSchemaName));
        }

        [Fact]
        public void ATemplateShowsItsScopeLabelAndCounts()
        {
            var template = Template(Open());
            Assert.Equal("Walls", template.Scopes);
            Assert.Equal("ALL_MODEL_MARK", template.OutputParameter);
            Assert.Equal("Level", template.PartitionsLabel);
            Assert.Equal("Off", template.Matching);
            Assert.Equal("W-1", template.FormattingLabel);
            Assert.Equal("Enabled", template.TemplateStatus);
            // The partitions are L1 and L2. Three of the four walls count as affected elements.
            Assert.Equal("2 partitions", template.NumberOfPartitions);
            Assert.Equal("3 elements", template.NumberOfAffectedElements);
            // Raising the minimum digits to 3 pads the number 1 to "001".
            template.MinimumNumberOfDigits = 3;
            Assert.Equal("W-001", template.FormattingLabel);
            // A change not applied yet shows no counts.
            template.CalculateAffectedElementsAndTemplateStatus(true);
            Assert.Equal("0 elements", template.NumberOfAffectedElements);
        }

        [Fact]
        public void ACopyComparesEqualUntilALabelPartChanges()
        {
            var template = Template(Open());
            // The copy shows the status "Enabled (not applied)" and compares equal until one of
            // its fields changes. Equality is checked from both sides across the two cases below.
            var copy = template.MakeInterfaceCopy();
            Assert.True(copy.CompareEqual(template));
            Assert.Equal("Enabled (not applied)", copy.TemplateStatus);
            // Changing only the separator of the first formatting part is enough to make the copy
            // unequal.
            copy.FormattingParameters[0].Separator = "/";
            Assert.False(copy.CompareEqual(template));
            copy = template.MakeInterfaceCopy();
            copy.Priority = 4;
            Assert.False(template.CompareEqual(copy));
        }

        [Fact]
        public void EachParameterSourceOffersItsOwnParameters()
        {
            var document = Open();
            var categories = new[] { BuiltInCategory.OST_Walls, BuiltInCategory.OST_Doors };
            var parameters = ParameterInfo.GetAllFromCategories(document, categories, ElementId.InvalidElementId, false).ToList();
            // Level stands on both categories, the fire rating on walls only.
            Assert.Equal(2, parameters.Single(p => p.Name == "Level").CategoriesWhereAvailable.Count);
            var sources = ParametersSource.GetParametersSourcesFromCategories(document, categories, parameters).ToList();
            // The two combined sources come first, then one source for each category, in the order
            // the categories were given.
            Assert.Equal(new[] { "<Common to all categories>", "<All categories>", "Walls", "Doors" }, sources.Select(s => s.Name));
            // Lists the names of the parameters the source accepts, sorted and joined with commas.
            string Offered(ParametersSource source) => string.Join(",", parameters.Where(source.AvailableParameter).Select(p => p.Name).OrderBy(n => n));
            // "Common" keeps only the parameters found on every category, so the walls-only fire
            // rating drops out. "All categories" keeps every parameter.
            Assert.Equal("ALL_MODEL_MARK,Level", Offered(sources[0]));
            Assert.Equal("ALL_MODEL_MARK,Fire Rating,Level", Offered(sources[1]));
            Assert.Equal("ALL_MODEL_MARK,Fire Rating,Level", Offered(sources[2]));
            Assert.Equal("ALL_MODEL_MARK,Level", Offered(sources[3]));
        }
    }
}

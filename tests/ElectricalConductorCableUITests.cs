/*
 * Runs the conductor and cable settings add-in on a model holding one conductor material, one
 * temperature rating and one insulation material. The tests check that the command reaches its
 * dialog on a project and is disabled in a family. They also check that the Utils helpers find
 * properties by name and by ID, treat the localized "None" as no property, and read back row IDs
 * and core types.
 */
using System.IO;
using Autodesk.Revit.Addin.ElectricalConductorCableUI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The electrical conductors and cables settings (part 092): its command runs up to its dialog (WPF), whose pages the page's script drives.</summary>
    public class ElectricalConductorCableUITests
    {
        private const string Command = "IDS_CONDUCTOR_CABLE_DIALOG";

        /// <summary>
        /// The elements have IDs 1 to 3, one of each property kind, and the family flag sets the
        /// model's familyDocument.
        /// </summary>
        private static JObject Model(bool family = false)
        {
            var model = TestHost.Model(JObject.FromObject(new { id = 1, @class = "ConductorMaterial", name = "Copper" }),
                JObject.FromObject(new { id = 2, @class = "TemperatureRating", name = "75C" }),
                JObject.FromObject(new { id = 3, @class = "InsulationMaterial", name = "THHN" }));
            model["familyDocument"] = family;
            return model;
        }

        [Fact]
        public void TheSettingsCommandOpensItsDialogOnAProject()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "Autodesk.Revit.Addin.ElectricalConductorCableUI"))
            {
                var document = session.Open(Model()).Document;
                // Mono has no WPF: the run ends at the dialog, before any transaction is left open.
                Assert.Contains("PresentationFramework", session.Run(Command));
                // No transaction is open once the run stops at the dialog, so the document is not
                // modifiable.
                Assert.False(document.IsModifiable);
            }
            Assert.Contains("binds command " + Command, output.ToString());
        }

        [Fact]
        public void TheSettingsCommandIsDisabledInAFamily()
        {
            using (var session = TestHost.Start(new StringWriter(), "Autodesk.Revit.Addin.ElectricalConductorCableUI"))
            {
                session.Open(Model(family: true));
                Assert.Equal("disabled", session.Run(Command));
            }
        }

        [Fact]
        public void ConductorPropertiesAreFoundByNameAndNoneMeansNoProperty()
        {
            using (var session = TestHost.Start(new StringWriter(), "Autodesk.Revit.Addin.ElectricalConductorCableUI"))
            {
                var document = session.Open(Model()).Document;
                // The Utils calls below take no document, so the active document is set on
                // ServerApp first.
                ServerApp.Instance.ActiveDocument = document;
                Assert.Equal(1, Utils.getConductorPropertyIdByName(ConductorPropertyType.Material, "Copper").Value);
                Assert.Equal(2, Utils.getConductorPropertyIdByName(ConductorPropertyType.TemperatureRating, "75C").Value);
                // A name of another kind of property is not found.
                Assert.Equal(ElementId.InvalidElementId, Utils.getConductorPropertyIdByName(ConductorPropertyType.InsulationMaterial, "Copper"));
                var none = Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_None;
                // The localized "None" string and InvalidElementId map to each other in both
                // directions.
                Assert.Equal(ElementId.InvalidElementId, Utils.getConductorPropertyIdByName(ConductorPropertyType.Material, none));
                Assert.Equal(none, Utils.getConductorPropertyName(ElementId.InvalidElementId));
                Assert.Equal("THHN", Utils.getConductorPropertyName(new ElementId(3)));
                // Lists only the properties of the requested kind, here the single material.
                Assert.Equal(new[] { "Copper" }, System.Linq.Enumerable.Select(Utils.getConductorPropertyDatas(ConductorPropertyType.Material), d => d.name));
            }
        }

        [Fact]
        public void RowIdsAndCoreTypesReadBackAsThePagesWriteThem()
        {
            // Returns the last '|'-separated segment, or the whole string when there is no '|'.
            Assert.Equal("42", Utils.getRawRowId("parent|child|42"));
            Assert.Equal("42", Utils.getRawRowId("42"));
            // Converting a core type to its resource string and back gives the same type.
            Assert.Equal(CoreType.MultiCore, Utils.ToCoreType(Utils.ToResourceString(CoreType.MultiCore)));
            // A string that is not a known core type name, here "Triple-core", reads as
            // SingleCore.
            Assert.Equal(CoreType.SingleCore, Utils.ToCoreType("Triple-core"));
            Assert.Equal("comments", CableTypeData.CommentsColumnId);
        }
    }
}

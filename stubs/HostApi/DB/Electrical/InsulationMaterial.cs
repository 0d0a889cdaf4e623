// Stand-in for the host's API: a insulation material of the document's electrical settings (a named element).
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Electrical
{
    public class InsulationMaterial : Element
    {
        public InsulationMaterial(Document document) : base(document) { }

        public static InsulationMaterial Create(Document document) => ElectricalSettingElements.Create(document, new InsulationMaterial(document), "Insulation Material");

        public static IList<InsulationMaterial> GetInsulationMaterials(Document document) => ElectricalSettingElements.All<InsulationMaterial>(document);

        public static ElementId GetInsulationMaterialIdByName(Document document, string name) => ElectricalSettingElements.IdByName<InsulationMaterial>(document, name);
    }
}

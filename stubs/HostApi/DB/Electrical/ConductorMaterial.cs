// Stand-in for the host's API: a conductor material of the document's electrical settings (a named element).
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Electrical
{
    public class ConductorMaterial : Element
    {
        public ConductorMaterial(Document document) : base(document) { }

        public static ConductorMaterial Create(Document document) => ElectricalSettingElements.Create(document, new ConductorMaterial(document), "Conductor Material");

        public static IList<ConductorMaterial> GetConductorMaterials(Document document) => ElectricalSettingElements.All<ConductorMaterial>(document);

        public static ElementId GetConductorMaterialIdByName(Document document, string name) => ElectricalSettingElements.IdByName<ConductorMaterial>(document, name);
    }
}

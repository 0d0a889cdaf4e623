// Stand-in for the host's API: a conductor size of the document's electrical settings (a named element); its diameter
// (feet) is kept in its parameter "Diameter".
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Electrical
{
    public class ConductorSize : Element
    {
        public ConductorSize(Document document) : base(document) { }

        public double Diameter
        {
            get => ParameterValues.TryGetValue(nameof(Diameter), out var value) ? System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture) : 0;
            set => ParameterValues[nameof(Diameter)] = value;
        }

        public static ConductorSize Create(Document document) => ElectricalSettingElements.Create(document, new ConductorSize(document), "Conductor Size");

        public static IList<ConductorSize> GetConductorSizes(Document document) => ElectricalSettingElements.All<ConductorSize>(document);

        public static ConductorSize GetConductorSize(Document document, ElementId id) => ElectricalSettingElements.Get<ConductorSize>(document, id);

        public static ElementId GetConductorSizeIdByName(Document document, string name) => ElectricalSettingElements.IdByName<ConductorSize>(document, name);
    }
}

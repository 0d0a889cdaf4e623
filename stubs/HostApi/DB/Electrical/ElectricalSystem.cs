// Stand-in for the host's API: an electrical circuit: what it carries ("CircuitType", default Power) and its cable size and
// type ("CableSize", "CableType": element ids), kept in its parameters.
namespace Autodesk.Revit.DB.Electrical
{
    public class ElectricalSystem : Element
    {
        public ElectricalSystem(Document document) : base(document) { }

        public CircuitType CircuitType =>
            ParameterValues.TryGetValue(nameof(CircuitType), out var value) && System.Enum.TryParse(value as string, out CircuitType type) ? type : CircuitType.Power;

        public ElementId CableSize => ElectricalSettingElements.Id(this, nameof(CableSize));

        public ElementId CableType => ElectricalSettingElements.Id(this, nameof(CableType));
    }
}

// Stand-in for the host's API: analytical zone equipment; the systems and loops that serve it are its parameters.
namespace Autodesk.Revit.DB.Mechanical
{
    public class ZoneEquipment : Element
    {
        public ZoneEquipment(Document document) : base(document)
        {
        }

        public ZoneEquipmentData GetZoneEquipmentData() => new ZoneEquipmentData
        {
            AirSystemId = Loop("AirSystem"),
            ChilledWaterLoopId = Loop("ChilledWaterLoop"),
            CondenserWaterLoopId = Loop("CondenserWaterLoop"),
            HotWaterLoopId = Loop("HotWaterLoop"),
        };

        private ElementId Loop(string name) => LookupParameter(name)?.AsElementId() ?? ElementId.InvalidElementId;
    }
}

// Stand-in for the host's API: the systems and loops that serve a piece of zone equipment.
namespace Autodesk.Revit.DB.Mechanical
{
    public class ZoneEquipmentData
    {
        public ElementId AirSystemId { get; set; } = ElementId.InvalidElementId;
        public ElementId ChilledWaterLoopId { get; set; } = ElementId.InvalidElementId;
        public ElementId CondenserWaterLoopId { get; set; } = ElementId.InvalidElementId;
        public ElementId HotWaterLoopId { get; set; } = ElementId.InvalidElementId;
    }
}

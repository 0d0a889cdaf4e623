// Stand-in for the plant cloud data library: where a line or part is drawn (the drawing and the entity's handle in it).
namespace Autodesk.ProcessPower.P360.Data
{
    public class EntityLink
    {
        public string DrawingId { get; set; }

        public string Handle { get; set; }
    }
}

// Stand-in for the host's API: the splice type and position that a splice is made with.
namespace Autodesk.Revit.DB.Structure
{
    public class RebarSpliceOptions
    {
        public RebarSpliceOptions(Document document, ElementId spliceTypeId, RebarSplicePosition splicePosition)
        {
            SpliceTypeId = spliceTypeId;
            SplicePosition = splicePosition;
        }

        public ElementId SpliceTypeId { get; set; }
        public RebarSplicePosition SplicePosition { get; set; }
    }
}

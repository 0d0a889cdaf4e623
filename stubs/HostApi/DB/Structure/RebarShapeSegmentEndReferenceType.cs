// Stand-in for the host's API: which side of a bar a shape dimension measures to.
namespace Autodesk.Revit.DB.Structure
{
    public enum RebarShapeSegmentEndReferenceType
    {
        Straight,
        Exterior,
        Center,
        Interior,
    }
}

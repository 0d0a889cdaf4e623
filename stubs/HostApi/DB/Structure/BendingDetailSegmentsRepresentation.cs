// Stand-in for the host's API: how a bending detail draws a bar's segments.
namespace Autodesk.Revit.DB.Structure
{
    public enum BendingDetailSegmentsRepresentation
    {
        Standard,
        Unfolded,
        Offset,
    }
}

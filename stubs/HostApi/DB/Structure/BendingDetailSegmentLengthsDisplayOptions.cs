// Stand-in for the host's API: how a bending detail shows segment lengths.
namespace Autodesk.Revit.DB.Structure
{
    public enum BendingDetailSegmentLengthsDisplayOptions
    {
        Text,
        Dimension,
    }
}

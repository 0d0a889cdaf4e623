// Stand-in for the host's API: where a bending detail's dimension text stands.
namespace Autodesk.Revit.DB.Structure
{
    public enum BendingDetailDimensionTextPosition
    {
        Default,
        BeyondDimension,
    }
}

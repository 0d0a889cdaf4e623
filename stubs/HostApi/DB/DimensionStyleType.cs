// Stand-in for the host's API: the kinds of dimension a dimension type draws.
namespace Autodesk.Revit.DB
{
    public enum DimensionStyleType
    {
        Linear,
        Angular,
        Radial,
        ArcLength,
        SpotElevation,
        SpotCoordinate,
        SpotSlope,
        Diameter,
        Aligned,
        AlignmentStationing,
    }
}

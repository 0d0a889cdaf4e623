// Stand-in for the host's API: how a rebar set lays out its bars.
namespace Autodesk.Revit.DB.Structure
{
    public enum RebarLayoutRule
    {
        Single,
        FixedNumber,
        MaximumSpacing,
        NumberWithSpacing,
        MinimumClearSpacing,
    }
}

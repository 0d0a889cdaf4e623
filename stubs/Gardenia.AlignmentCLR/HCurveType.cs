// Stand-in for the native alignment engine's wrapper: the kinds of horizontal curve.
namespace Gardenia.AlignmentCLR
{
    public enum HCurveType
    {
        kNone,
        kLine,
        kArc,
        kSpiral
    }
}

// Stand-in for the steel modelling library: which clips a contour cut has (top is the upper clip, bottom the lower one).
namespace Autodesk.AdvanceSteel.Modelling
{
    public enum eZClip
    {
        kNone = 0,
        kTop = 1,
        kUpper = kTop,
        kBottom = 2,
        kLower = kBottom,
        kTopBottom = 3,
    }
}

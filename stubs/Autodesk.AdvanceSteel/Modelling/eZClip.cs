// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.eZClip, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public enum eZClip
    {
        kBottom,
        kTopBottom,
        kTop,
        kNone,
        kLower,
        kUpper,
    }
}

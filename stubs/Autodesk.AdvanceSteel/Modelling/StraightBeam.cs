// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.StraightBeam, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class StraightBeam
    {
    }
}

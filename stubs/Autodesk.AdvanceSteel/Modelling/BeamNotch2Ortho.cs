// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.BeamNotch2Ortho, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class BeamNotch2Ortho
    {
    }
}

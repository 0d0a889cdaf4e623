// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.InfinitMidScrewBoltPattern, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class InfinitMidScrewBoltPattern : global::Autodesk.AdvanceSteel.Modelling.ScrewBoltPattern
    {
    }
}

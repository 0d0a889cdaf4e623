// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.InfinitRectScrewBoltPattern, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class InfinitRectScrewBoltPattern : global::Autodesk.AdvanceSteel.Modelling.CountableScrewBoltPattern
    {
        public double Wx { get; set; }
        public double Wy { get; set; }
    }
}

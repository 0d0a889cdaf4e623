// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.ExtendedHole, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class ExtendedHole : global::Autodesk.AdvanceSteel.Modelling.Hole
    {
        public double Alpha_e { get; set; }
        public double SunkDepth { get; set; }
        public bool IsTappingRight { get; set; }
        public double HeadDiameter { get; set; }
    }
}

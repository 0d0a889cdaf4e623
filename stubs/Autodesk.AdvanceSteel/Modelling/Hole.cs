// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.Hole, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class Hole
    {
        public Hole() { }
        public Hole(int p0) { }
        public double Diameter { get; set; }
        public global::Autodesk.AdvanceSteel.Modelling.Hole.eHoleType Type { get; set; }
        public bool IsSameWith(global::Autodesk.AdvanceSteel.Modelling.Hole p0) { return default; }
        public enum eHoleType
        {
            kRound,
            kSquare,
            kDoubleSquare,
            kLong,
            kLongExtended,
            SLOT,
        }
    }
}

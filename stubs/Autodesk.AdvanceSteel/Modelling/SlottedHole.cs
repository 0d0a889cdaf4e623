// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.SlottedHole, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class SlottedHole : global::Autodesk.AdvanceSteel.Modelling.Hole
    {
        public double SlotLength { get; set; }
        public dynamic SlotDirection { get; set; }
        public enum eDirection
        {
            HORIZONTAL,
            VERTICAL,
        }
    }
}

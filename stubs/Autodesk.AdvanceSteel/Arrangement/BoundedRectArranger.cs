// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Arrangement.BoundedRectArranger, with the members its callers use.
namespace Autodesk.AdvanceSteel.Arrangement
{
    public partial class BoundedRectArranger : global::Autodesk.AdvanceSteel.Arrangement.Arranger
    {
        public BoundedRectArranger() { }
        public BoundedRectArranger(double p0, double p1) { }
    }
}

// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Arrangement.CircleArranger, with the members its callers use.
namespace Autodesk.AdvanceSteel.Arrangement
{
    public partial class CircleArranger : global::Autodesk.AdvanceSteel.Arrangement.Arranger
    {
        public CircleArranger() { }
        public CircleArranger(global::Autodesk.AdvanceSteel.Geometry.Matrix2d p0, object p1, int p2) { }
    }
}

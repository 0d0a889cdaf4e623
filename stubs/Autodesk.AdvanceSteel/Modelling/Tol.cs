// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.Tol, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class Tol
    {
        public Tol() { }
        public Tol(double p0, double p1) { }
    }
}

// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.ConcreteBeam, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class ConcreteBeam : global::Autodesk.AdvanceSteel.Modelling.Beam
    {
    }
}

// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.AstorJointsCalculation, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class AstorJointsCalculation
    {
        public static dynamic Instance { get; set; }
    }
}

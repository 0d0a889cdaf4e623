// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.PlateFold, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class PlateFold
    {
    }
}

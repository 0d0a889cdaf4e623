// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.PlateFeatWeldFillet, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class PlateFeatWeldFillet
    {
    }
}

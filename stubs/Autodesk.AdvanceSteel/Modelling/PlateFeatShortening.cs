// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.PlateFeatShortening, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class PlateFeatShortening : global::Autodesk.AdvanceSteel.ConstructionTypes.FeatureObject
    {
        public dynamic Distance { get; set; }
        public object Angle { get; set; }
        public dynamic SuctionDistance { get; set; }
        public bool IsCutStraight { get; set; }
    }
}

// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.PlateFeatContour, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class PlateFeatContour : global::Autodesk.AdvanceSteel.ConstructionTypes.FeatureObject
    {
        public dynamic Gap { get; set; }
        public dynamic Radius { get; set; }
        public object BoringOut { get; set; }
    }
}

// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.PlateFeatVertFillet, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class PlateFeatVertFillet : global::Autodesk.AdvanceSteel.ConstructionTypes.FeatureObject
    {
        public PlateFeatVertFillet() { }
        public PlateFeatVertFillet(int p0, short p1, double p2) { }
        public dynamic FilletType { get; set; }
        public dynamic Length1 { get; set; }
        public dynamic Length2 { get; set; }
        public dynamic Radius { get; set; }
    }
}

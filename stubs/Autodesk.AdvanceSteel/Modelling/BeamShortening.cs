// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.BeamShortening, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class BeamShortening : global::Autodesk.AdvanceSteel.ConstructionTypes.FeatureObject
    {
        public BeamShortening() { }
        public dynamic GetEcs() { return default; }
        public BeamShortening(object p0, double p1) { }
        public double InsLength { get; set; }
        public object GetOwner() { return default; }
        public double AngleOnY { get; set; }
        public double AngleOnZ { get; set; }
    }
}

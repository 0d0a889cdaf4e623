// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.BeamNotch, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class BeamNotch : global::Autodesk.AdvanceSteel.ConstructionTypes.FeatureObject
    {
        public dynamic CornerType { get; set; }
        public void SetCorner(object p0, object p1) { }
        public dynamic ReferenceLength { get; set; }
        public dynamic ReferenceDepth { get; set; }
        public dynamic CornerRadius { get; set; }
        public enum eBeamNotchCornerType
        {
            Round,
            Back,
        }
    }
}

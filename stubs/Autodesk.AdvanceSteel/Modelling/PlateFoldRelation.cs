// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.PlateFoldRelation, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class PlateFoldRelation : global::Autodesk.AdvanceSteel.ConstructionTypes.ActiveConstructionElement
    {
        public dynamic FoldedPlateParent { get; set; }
    }
}

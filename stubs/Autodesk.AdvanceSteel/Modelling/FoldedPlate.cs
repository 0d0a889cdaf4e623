// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.FoldedPlate, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class FoldedPlate : global::Autodesk.AdvanceSteel.Modelling.Plate
    {
        public global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.Modelling.PlateFoldRelation> GetAllFoldRelations() { return new global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.Modelling.PlateFoldRelation>(); }
    }
}

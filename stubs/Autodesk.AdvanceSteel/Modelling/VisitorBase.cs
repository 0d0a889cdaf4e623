// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.VisitorBase, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class VisitorBase
    {
        public virtual void visit_AutoConstructionObject(global::Autodesk.AdvanceSteel.ConstructionTypes.AutoConstructionObject obj) { }
        public virtual void visit_ExternalConElement(global::Autodesk.AdvanceSteel.ConstructionTypes.ExternalConElement obj) { }
        public virtual void visit_AtomicElement(global::Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement obj) { }
        public virtual void visit_UserDefinedPoint(global::Autodesk.AdvanceSteel.Modelling.UserDefinedPoint obj) { }
        public virtual void visit_FoldedPlate(global::Autodesk.AdvanceSteel.Modelling.FoldedPlate obj) { }
        public virtual void visit_PlateFoldRelation(global::Autodesk.AdvanceSteel.Modelling.PlateFoldRelation obj) { }
        public virtual void visit_ScrewBoltPattern(global::Autodesk.AdvanceSteel.Modelling.ScrewBoltPattern obj) { }
        public virtual void visit_WeldPattern(global::Autodesk.AdvanceSteel.Modelling.WeldPattern obj) { }
        public virtual void visit_Connector(global::Autodesk.AdvanceSteel.Modelling.Connector obj) { }
        public virtual void visit_ConnectionHoleFeature(global::Autodesk.AdvanceSteel.Connection.ConnectionHoleFeature obj) { }
        public virtual void visit_FeatureObject(global::Autodesk.AdvanceSteel.ConstructionTypes.FeatureObject obj) { }
        public void visit_Plate(global::Autodesk.AdvanceSteel.Modelling.FoldedPlate p0) { }
    }
}

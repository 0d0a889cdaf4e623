// Stand-in for the steel modelling library: a visitor of steel objects; each visit falls back to the visit of the more general kind.
using Autodesk.AdvanceSteel.Connection;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.AdvanceSteel.Modelling
{
    public class VisitorBase
    {
        public virtual void visit_AutoConstructionObject(AutoConstructionObject obj) { }
        public virtual void visit_ExternalConElement(ExternalConElement obj) { }
        public virtual void visit_AtomicElement(AtomicElement obj) { }
        public virtual void visit_UserDefinedPoint(UserDefinedPoint obj) { }
        public virtual void visit_Plate(Plate obj) => visit_AtomicElement(obj);
        public virtual void visit_FoldedPlate(FoldedPlate obj) => visit_Plate(obj);
        public virtual void visit_PlateFoldRelation(PlateFoldRelation obj) { }
        public virtual void visit_Connector(Connector obj) => visit_AtomicElement(obj);
        public virtual void visit_ScrewBoltPattern(ScrewBoltPattern obj) => visit_Connector(obj);
        public virtual void visit_WeldPattern(WeldPattern obj) => visit_Connector(obj);
        public virtual void visit_FeatureObject(FeatureObject obj) { }
        public virtual void visit_ConnectionHoleFeature(ConnectionHoleFeature obj) => visit_FeatureObject(obj);
    }
}

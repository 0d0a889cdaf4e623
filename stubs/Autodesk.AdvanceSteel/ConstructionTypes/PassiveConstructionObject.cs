// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.PassiveConstructionObject, with the members its callers use.
namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class PassiveConstructionObject : global::Autodesk.AdvanceSteel.ConstructionTypes.ConstructionElement
    {
        public global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> Drivens { get; set; }
        public global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> Drivers { get; set; }
        public global::System.Guid GetUniqueId() { return default; }
        public bool ShouldDeleteDrivenWhenDeleteJoint { get; set; }
        public string Handle { get; set; }
        public global::Autodesk.AdvanceSteel.ConstructionTypes.RuleParameterSet ParameterSet { get; set; }
        public global::Autodesk.AdvanceSteel.Modelling.ConstructionRule Rule { get; set; }
        public void Update() { }
    }
}

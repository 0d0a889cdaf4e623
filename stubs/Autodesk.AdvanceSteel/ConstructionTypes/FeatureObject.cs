// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.FeatureObject, with the members its callers use.
namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class FeatureObject : global::Autodesk.AdvanceSteel.ConstructionTypes.ActiveConstructionElement
    {
        public global::Autodesk.AdvanceSteel.CADAccess.FilerObject GetOwner() { return default; }
        public global::Autodesk.AdvanceSteel.ConstructionTypes.PassiveConstructionObject DrivingPassiveConstructionObject { get; set; }
        public global::System.Guid GetUniqueId() { return default; }
        public bool HasDrivingPassiveConstructionObject { get; set; }
        public bool IsKindOf(object p0) { return default; }
    }
}

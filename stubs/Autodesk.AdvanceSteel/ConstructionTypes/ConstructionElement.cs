// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.ConstructionElement, with the members its callers use.
namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class ConstructionElement : global::Autodesk.AdvanceSteel.CADAccess.FilerObject
    {
        public bool HasDrivingPassiveConstructionObject { get; set; }
        public global::Autodesk.AdvanceSteel.ConstructionTypes.PassiveConstructionObject DrivingPassiveConstructionObject { get; set; }
        public global::System.Guid GetUniqueId() { return default; }
        public void TransformBy(global::Autodesk.AdvanceSteel.CADAccess.Matrix3d p0) { }
        public void SetUniqueId(global::System.Guid p0) { }
    }
}

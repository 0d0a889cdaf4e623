// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.AutoConstructionObject, with the members its callers use.
namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class AutoConstructionObject : global::Autodesk.AdvanceSteel.ConstructionTypes.PassiveConstructionObject
    {
        public global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> Drivens { get; set; }
        public global::System.Guid GetUniqueId() { return default; }
        public global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> Drivers { get; set; }
        public string Handle { get; set; }
        public void SetUniqueId(global::System.Guid p0) { }
    }
}

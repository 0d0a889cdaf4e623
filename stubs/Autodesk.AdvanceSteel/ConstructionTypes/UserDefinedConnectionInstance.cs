// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.UserDefinedConnectionInstance, with the members its callers use.
namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class UserDefinedConnectionInstance : global::Autodesk.AdvanceSteel.ConstructionTypes.AutoConstructionObject
    {
        public static object CreateFrom(global::Autodesk.AdvanceSteel.DocumentManagement.OpenDatabase p0, string p1, global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> p2, global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.Modelling.Beam.eEnd> p3) { return default; }
        public dynamic GetUniqueId() { return default; }
        public void SetUniqueId(global::System.Guid p0) { }
        public void ExcludeObjectsFromConnection(global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> p0) { }
        public global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> Drivens { get; set; }
        public void IncludeObjectsInConnection(global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> p0) { }
        public byte[] getXData(string p0) { return new byte[0]; }
        public void setXData(string p0, byte[] p1) { }
        public bool ShouldDeleteDrivenWhenDeleteJoint { get; set; }
        public void DelFromDb() { }
        public dynamic DeleteRuleOnDeleteDriven { get; set; }
    }
}

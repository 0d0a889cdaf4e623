// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.UserAutoConstructionObject, with the members its callers use.
namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class UserAutoConstructionObject : global::Autodesk.AdvanceSteel.ConstructionTypes.AutoConstructionObject
    {
        /// <summary>A handler of an event about one object of a database.</summary>
        public delegate void ObjectEventHandler(global::Autodesk.AdvanceSteel.DocumentManagement.OpenDatabase db, global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId id);
        public dynamic CheckStatus { get; set; }
        public UserAutoConstructionObject() { }
        /// <summary>A new joint of the given rule type on the drivers, with its parameters.</summary>
        public UserAutoConstructionObject(string runName, global::System.Collections.Generic.List<global::System.Tuple<global::Autodesk.AdvanceSteel.CADAccess.FilerObject, global::Autodesk.AdvanceSteel.Geometry.Point3d>> drivers, global::Autodesk.AdvanceSteel.ConstructionTypes.IFiler parameters, object creationOptions) { }
        public global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADAccess.FilerObject> InputObjects { get; set; }
        public global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADAccess.FilerObject> CreatedObjects { get; set; }
        public string GetLastReportFilename(bool p0) { return default; }
        public string NewRuleTypeRunName { get; set; }
        public bool UseDetailedTorsors { get; set; }
        public string NSAModuleName { get; set; }
        public string NSAModuleStandard { get; set; }
        public global::Autodesk.AdvanceSteel.ConstructionTypes.IFiler SaveNSAModuleFiler(object p0) { return default; }
        public global::Autodesk.AdvanceSteel.ConstructionTypes.IFiler Save() { return default; }
        public void Load(global::Autodesk.AdvanceSteel.ConstructionTypes.IFiler p0) { }
        public void markChanged() { }
        public global::Autodesk.AdvanceSteel.StructuralAnalysis.Effort[] GetNSAModuleEfforts(string p0, string p1) { return new global::Autodesk.AdvanceSteel.StructuralAnalysis.Effort[0]; }
        public void LoadNSAModuleFiler(string p0, global::Autodesk.AdvanceSteel.ConstructionTypes.IFiler p1) { }
        public void Dispose() { }
        public void WriteToDb() { }
        public global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId Id { get; set; }
        public bool UpdateWhenDriverFeatChanged { get; set; }
        public static event global::Autodesk.AdvanceSteel.ConstructionTypes.UserAutoConstructionObject.ObjectEventHandler UpdateFailed;
        public static event global::Autodesk.AdvanceSteel.ConstructionTypes.UserAutoConstructionObject.ObjectEventHandler QueryFailed;
        public static event global::Autodesk.AdvanceSteel.ConstructionTypes.UserAutoConstructionObject.ObjectEventHandler BeginUpdate;
        public UserAutoConstructionObject(string p0, global::System.Collections.Generic.List<global::System.Tuple<global::Autodesk.AdvanceSteel.CADAccess.FilerObject, global::Autodesk.AdvanceSteel.Geometry.Point3d>> p1, global::Autodesk.AdvanceSteel.ConstructionTypes.IFiler p2, global::System.Guid p3) { }
        public void GetAvailableDesignModules(out global::System.Collections.Generic.Dictionary<string, string> p0, out string p1) { p0 = default; p1 = default; }
        public string NSAModuleInternalName { get; set; }
        public void AddNSAModuleEffort(string p0, string p1, global::Autodesk.AdvanceSteel.StructuralAnalysis.Effort p2) { }
        public void DelFromDb() { }
        public void UpdateDrivenConstruction() { }
        public void RemoveNSAModuleEfforts(string p0, string p1) { }
        public void markChanged(bool p0) { }
        public void SetOutputReportPath(string p0) { }
        public dynamic CheckJoint(object p0, out string p1, out string p2) { p1 = default; p2 = default; return default; }
        public dynamic PresizeJoint(object p0, out string p1, out string p2) { p1 = default; p2 = default; return default; }
        public UserAutoConstructionObject(string p0, global::System.Collections.Generic.List<global::System.Tuple<global::Autodesk.AdvanceSteel.CADAccess.FilerObject, global::Autodesk.AdvanceSteel.Geometry.Point3d>> p1, global::Autodesk.AdvanceSteel.ConstructionTypes.IFiler p2, global::System.Guid p3, global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.Geometry.Point3d> p4) { }
        public global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> Drivens { get; set; }
        public global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> Drivers { get; set; }
        public enum NodeStatus
        {
            None,
            UnitError,
            CalculationWarning,
            CalculationError,
            FailedCheck,
            SuccessCheck,
        }
    }
}

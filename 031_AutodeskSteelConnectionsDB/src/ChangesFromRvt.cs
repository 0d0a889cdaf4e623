namespace Autodesk.SteelConnectionsDB
{
    internal class ChangesFromRvt : global::Autodesk.SteelConnectionsDB.Tasks.IASTask
    {
        public ChangesFromRvt() { }
        public global::Autodesk.SteelConnectionsDB.Tasks.IASTask GetTask() { return default; }
        public void ClearChanges() { }
        public ChangesFromRvt(global::Autodesk.Revit.DB.Document p0) { }
        public byte[] BinaryData { get; set; }
        public global::System.Collections.Generic.Dictionary<global::System.Guid, global::Autodesk.Revit.DB.ElementId> RvtExtAssoc { get; set; }
        public global::System.Collections.Generic.IEnumerable<global::System.Guid> Closure { get; set; }
        public dynamic DefaultSteelMaterial { get; set; }
        public dynamic DefaultSteelMaterialId { get; set; }
        public void Execute(bool p0) { }
        public object Id { get; set; }
        public object Description { get; set; }
        public void RemoveCalculatingRvtIds() { }
        public bool Any() { return default; }
        public static void RegisterOrApplyJointDlgChange(global::Autodesk.Revit.DB.Document p0, global::Autodesk.SteelConnectionsDB.ChangeInfo_BasicChange p1) { }
        public static IJointUINotifications CodeCheckUI { get; set; }
        public bool RegisterChange(global::Autodesk.SteelConnectionsDB.ChangeInfo_BasicChange p0) { return default; }
        public void StoreUiTrickParamValue(global::System.Guid p0, global::Autodesk.Revit.DB.ElementId p1, object p2) { }
        public bool ElementHasPendingChanges(global::Autodesk.Revit.DB.ElementId p0) { return default; }
    }
}

// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.CADAccess.UndoInfo, with the members its callers use.
namespace Autodesk.AdvanceSteel.CADAccess
{
    public partial class UndoInfo
    {
        public dynamic GetPendingTasks() { return default; }
        public void ClearPendingTasksQueue() { }
        public void UpdateRvtElementsGraphicsAfterUndoRedo(global::Autodesk.Revit.DB.Document p0) { }
        public int HandleModelChanges(global::System.Guid p0, ref string p1, global::Autodesk.AdvanceSteel.CADAccess.RevitUpdater p2, bool p3) { return default; }
        public global::System.Guid GetUndoItemIdForSteelElementsSyncChanges() { return default; }
        public void PerformUndoRedoStepOnDwg(global::Autodesk.Revit.DB.Document p0, global::System.Guid p1, bool p2) { }
        public global::System.Guid GetUndoItemIdForWarnings(bool p0) { return default; }
        public void ProcessSteelElementsAsyncChangesOnEndOfTransaction(bool p0, global::Autodesk.Revit.DB.TransactionStatus p1) { }
        public void ClearUndoItemInfo(global::System.Guid p0) { }
    }
}

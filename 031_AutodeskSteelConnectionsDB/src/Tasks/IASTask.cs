namespace Autodesk.SteelConnectionsDB.Tasks
{
    internal class IASTask : global::System.IDisposable
    {
        public bool Executed { get; set; }
        public global::System.Guid Id { get; set; }
        public void ExecuteSync(bool p0) { }
        public void BuildTaskData() { }
        public object Closure { get; set; }
        public dynamic BinaryData { get; set; }
        public string GetInfo() { return default; }
        public global::Autodesk.SteelConnectionsDB.SteelModelChanges ExecChanges { get; set; }
        public global::Autodesk.SteelConnectionsDB.MemoryWarningsList ExecWarnings { get; set; }
        public bool Execute(bool p0) { return default; }
        public global::System.Collections.Generic.ISet<global::Autodesk.Revit.DB.ElementId> RvtIdsForWhichGraphicsIsAlreadyUpdated { get; set; }
        public bool ChangesAppliedToRevit { get; set; }
        public string GetErrorMessage() { return default; }
        public void Dispose() { }
    }
}

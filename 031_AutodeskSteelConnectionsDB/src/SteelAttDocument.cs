namespace Autodesk.SteelConnectionsDB
{
    internal class SteelAttDocument
    {
        public SteelAttDocument() { }
        public global::Autodesk.SteelConnectionsDB.RvtExtLink RevitLink { get; set; }
        public global::Autodesk.AdvanceSteel.DocumentManagement.OpenDatabase Db { get; set; }
        public dynamic TransInfo { get; set; }
        public global::Autodesk.AdvanceSteel.DocumentManagement.Document ASDoc { get; set; }
        public string ExtModelId { get; set; }
        public global::Autodesk.Revit.DB.DefaultsProvider DefProvider { get; set; }
        public global::Autodesk.Revit.DB.Document RvtDoc { get; set; }
        public global::Autodesk.Revit.DB.ExtObjectId GetExtObjectId(global::Autodesk.Revit.DB.ElementId p0) { return default; }
        public bool HasUiTrickTransform(global::System.Guid p0, out global::Autodesk.Revit.DB.Transform p1) { p1 = default; return default; }
        public void PurgeASModel() { }
        public global::Autodesk.SteelConnectionsDB.Tasks.TasksQueue Tasks { get; set; }
        public global::Autodesk.SteelConnectionsDB.ChangesFromRvt RevitChanges { get; set; }
        public bool IsElementCalculating(global::Autodesk.Revit.DB.ElementId p0) { return default; }
        public global::Autodesk.SteelConnectionsDB.SubelementsInfo SubelementsInfo { get; set; }
        public global::Autodesk.AdvanceSteel.CADAccess.UndoInfo GetUndoInfo() { return default; }
        public global::Autodesk.SteelConnectionsDB.UI.RedrawRvtElements RedrawASync { get; set; }
        public dynamic GetAllCalculatingIds() { return default; }
        public global::Autodesk.SteelConnectionsDB.SteelModelChangesIncrement ModelChanges { get; set; }
        public bool HasUiTrickParamValue(global::System.Guid p0, global::Autodesk.Revit.DB.ElementId p1, out global::Autodesk.Revit.DB.ParameterValue p2) { p2 = default; return default; }
        public bool NewlyCreated { get; set; }
        public dynamic CustomConnectionTemplateUids { get; set; }
        public global::System.Guid ConnectionBeingEditedNow { get; set; }
        public SteelAttDocument(global::Autodesk.Revit.DB.Document p0) { }
        public string ExtModelFilePath { get; set; }
        internal class TransactionInfo
        {
            public int Embedded { get; set; }
            public bool ReadOnly { get; set; }
        }
    }
}

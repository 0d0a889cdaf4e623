namespace Autodesk.SteelConnectionsDB
{
    internal class FabricationTransaction : global::System.IDisposable
    {
        public FabricationTransaction() { }
        public static void ValidateNewObjects(global::Autodesk.Revit.DB.Document p0, global::System.Collections.Generic.Dictionary<string, global::System.Guid>.KeyCollection p1) { }
        public FabricationTransaction(global::Autodesk.Revit.DB.Document p0, bool p1, string p2, bool p3, bool p4) { }
        public dynamic OldNewObjectsDictionary { get; set; }
        public void Commit() { }
        public FabricationTransaction(global::Autodesk.Revit.DB.Document p0, bool p1, string p2, bool p3) { }
        public FabricationTransaction(global::Autodesk.Revit.DB.Document p0, bool p1, string p2) { }
        public void Dispose() { }
    }
}

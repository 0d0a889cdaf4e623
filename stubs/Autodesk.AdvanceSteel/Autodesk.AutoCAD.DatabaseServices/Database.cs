// Stand-in for the steel modelling library: Autodesk.AutoCAD.DatabaseServices.Database, with the members its callers use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database : global::System.IDisposable
    {
        public global::System.IntPtr Internal { get; set; }
        public void WblockCloneObjects(global::Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection p0, object p1, global::Autodesk.AutoCAD.DatabaseServices.IdMapping p2, object p3, bool p4) { }
        public global::Autodesk.AutoCAD.DatabaseServices.Database Wblock() { return default; }
        public void SaveAs(string p0, object p1) { }
        public global::Autodesk.AutoCAD.DatabaseServices.ObjectId GetObjectId(bool p0, global::Autodesk.AutoCAD.DatabaseServices.Handle p1, int p2) { return default; }
        public void Insert(dynamic p0, object p1, bool p2) { }
        public void DeepCloneObjects(global::Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection p0, global::Autodesk.AutoCAD.DatabaseServices.ObjectId p1, global::Autodesk.AutoCAD.DatabaseServices.IdMapping p2, bool p3) { }
        public dynamic TransactionManager { get; set; }
        public object BlockTableId { get; set; }
        public object Wblock(global::Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection p0, dynamic p1) { return default; }
        public bool Open(string p0) { return default; }
        public void Save() { }
        public void CloseInput(bool p0) { }
        public void ReleaseDatabase() { }
        public void Dispose() { }
    }
}

// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.DocumentManagement.OpenDatabase, with the members its callers use.
namespace Autodesk.AdvanceSteel.DocumentManagement
{
    public partial class OpenDatabase : global::System.IDisposable
    {
        private readonly global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> m_objectIds = new global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId>();
        /// <summary>The ids of the database's objects (the filter is not applied: the stand-in keeps no object classes).</summary>
        public global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> GetObjectIds(global::Autodesk.AdvanceSteel.CADAccess.ClassTypeFilter filter) => new global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId>(m_objectIds);
        public dynamic CADDatabase { get; set; }
        public event global::System.EventHandler<global::Autodesk.AdvanceSteel.DocumentManagement.IdMappingEventArgs> ObjectsInserted;
        public dynamic getFilerObjectIdFromHandle(object p0) { return default; }
        public dynamic getUidDictionary() { return default; }
        public global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId getObjectIdFromHandle(string p0) { return default; }
        public event global::System.EventHandler<global::Autodesk.AdvanceSteel.CADLink.Database.DatabaseEventArgs> ObjectAppended;
        public event global::System.EventHandler<global::Autodesk.AdvanceSteel.CADLink.Database.DatabaseEventArgs> ObjectModified;
        public event global::System.EventHandler<global::Autodesk.AdvanceSteel.CADLink.Database.DatabaseEventArgs> ObjectErased;
        public event global::System.EventHandler<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectsTransferredEventArgs> ObjectsTransferred;
        public void Dispose() { }
    }
}

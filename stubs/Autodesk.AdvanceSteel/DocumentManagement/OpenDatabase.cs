// Stand-in for the steel modelling library: the steel view of a drawing database; finds its objects and tells when they are added, changed or erased.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ExternalDb;

namespace Autodesk.AdvanceSteel.DocumentManagement
{
    public class OpenDatabase : IDisposable
    {
        internal OpenDatabase(AutoCAD.DatabaseServices.Database database) { CADDatabase = (CADLink.Database.Database)database; }

        public CADLink.Database.Database CADDatabase { get; }

        /// <summary>The units the database's values are shown in.</summary>
        public DotNetRoots.Units.UnitsSet Units { get; set; }

        public event EventHandler<DatabaseEventArgs> ObjectAppended;
        public event EventHandler<DatabaseEventArgs> ObjectModified;
        public event EventHandler<DatabaseEventArgs> ObjectErased;
        public event EventHandler<ObjectsTransferredEventArgs> ObjectsTransferred;
        public event EventHandler<IdMappingEventArgs> ObjectsInserted;

        /// <summary>The ids of the database's objects that the filter accepts.</summary>
        public List<ObjectId> GetObjectIds(ClassTypeFilter filter) =>
            CADDatabase.Objects.Where(o => filter == null || filter.Filter(o.Type()) != 0).Select(o => o.GetObjectId()).ToList();

        /// <summary>The id of the object of that handle; the null id when the database holds none.</summary>
        public ObjectId getObjectIdFromHandle(string handle)
        {
            var id = ObjectId.FromHandle(handle);
            return CADDatabase.Find(id.Value) != null ? id : ObjectId.kNull;
        }

        public ObjectId getFilerObjectIdFromHandle(string handle) => getObjectIdFromHandle(handle);

        /// <summary>The unique ids of the database's objects with their handles.</summary>
        public UidDictionary getUidDictionary() => new UidDictionary(CADDatabase);

        internal void RaiseAppended(FilerObject obj) => ObjectAppended?.Invoke(this, new DatabaseEventArgs(CADDatabase, obj));
        internal void RaiseModified(FilerObject obj) => ObjectModified?.Invoke(this, new DatabaseEventArgs(CADDatabase, obj));
        internal void RaiseErased(FilerObject obj) => ObjectErased?.Invoke(this, new DatabaseEventArgs(CADDatabase, obj));
        internal void RaiseTransferred(FilerObject objOld, FilerObject objNew) => ObjectsTransferred?.Invoke(this, new ObjectsTransferredEventArgs(CADDatabase, objOld, objNew));
        internal void RaiseInserted(AutoCAD.DatabaseServices.IdMapping idMap) => ObjectsInserted?.Invoke(this, new IdMappingEventArgs(idMap));

        /// <summary>Lets go of this view; the database stays open.</summary>
        public void Dispose() { }
    }
}

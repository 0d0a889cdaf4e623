// Stand-in for the steel modelling library: the unique ids of a database's objects with their handles.
using System;
using System.Linq;

namespace Autodesk.AdvanceSteel.ExternalDb
{
    public class UidDictionary
    {
        internal UidDictionary(AutoCAD.DatabaseServices.Database database) { Database = database; }

        internal AutoCAD.DatabaseServices.Database Database { get; }

        /// <summary>Stand-in plumbing: set when the dictionary was told its database changed outside it.</summary>
        public bool IsDirty { get; private set; }

        /// <summary>The handle of the object of that unique id, empty when the database holds none.</summary>
        public string GetHandle(Guid uid) => Database.Objects.FirstOrDefault(o => o.GetUniqueId() == uid)?.Handle ?? string.Empty;

        /// <summary>The unique id of the object of that handle, empty when the database holds none.</summary>
        public Guid GetUid(string handle) => Database.Objects.FirstOrDefault(o => o.Handle == handle)?.GetUniqueId() ?? Guid.Empty;

        public void SetDirty() => IsDirty = true;
    }
}

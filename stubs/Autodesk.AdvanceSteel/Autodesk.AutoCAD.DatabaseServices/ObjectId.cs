// Stand-in for the drawing database library: the id of an object of a drawing database (its handle) and the database it lives in.
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct ObjectId : IEquatable<ObjectId>
    {
        public ObjectId(IntPtr oldIdPtr) : this(oldIdPtr, HostApplicationServices.WorkingDatabase) { }

        internal ObjectId(IntPtr oldIdPtr, Database database)
        {
            OldIdPtr = oldIdPtr;
            Database = database;
        }

        public IntPtr OldIdPtr { get; }
        public Database Database { get; }
        public bool IsValid => Database != null && OldIdPtr != IntPtr.Zero;

        public bool Equals(ObjectId other) => OldIdPtr == other.OldIdPtr && Database == other.Database;
        public override bool Equals(object obj) => obj is ObjectId other && Equals(other);
        public override int GetHashCode() => OldIdPtr.GetHashCode();
    }
}

// Stand-in for the steel modelling library: an object of a database was added, changed or erased.
using System;
using Autodesk.AdvanceSteel.CADAccess;

namespace Autodesk.AdvanceSteel.CADLink.Database
{
    public class DatabaseEventArgs : EventArgs
    {
        public DatabaseEventArgs(Database db, FilerObject obj)
        {
            Db = db;
            Obj = obj;
        }

        public Database Db { get; }
        public FilerObject Obj { get; }
    }
}

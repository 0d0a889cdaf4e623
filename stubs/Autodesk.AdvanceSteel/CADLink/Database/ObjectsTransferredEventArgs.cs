// Stand-in for the steel modelling library: an object of a database was replaced by a new one.
using System;
using Autodesk.AdvanceSteel.CADAccess;

namespace Autodesk.AdvanceSteel.CADLink.Database
{
    public class ObjectsTransferredEventArgs : EventArgs
    {
        public ObjectsTransferredEventArgs(Database db, FilerObject objOld, FilerObject objNew)
        {
            Db = db;
            ObjOld = objOld;
            ObjNew = objNew;
        }

        public Database Db { get; }
        public FilerObject ObjOld { get; }
        public FilerObject ObjNew { get; }
    }
}

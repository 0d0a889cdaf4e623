// Stand-in for the drawing database library: a transaction on a drawing database; opens its block table and the model space block.
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Transaction : IDisposable
    {
        private readonly Database m_database;

        internal Transaction(Database database) { m_database = database; }

        /// <summary>The block table for the database's block table id, the model space block for its model space id, else nothing.</summary>
        public object GetObject(ObjectId id, OpenMode mode)
        {
            if (id.Equals(m_database.BlockTableId))
                return new BlockTable(m_database);
            if (id.Equals(SymbolUtilityServices.GetBlockModelSpaceId(m_database)))
                return new BlockTableRecord(id);
            return null;
        }

        public void Commit() { }

        public void Dispose() { }
    }
}

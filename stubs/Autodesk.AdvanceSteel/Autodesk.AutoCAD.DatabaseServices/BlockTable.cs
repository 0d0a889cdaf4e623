// Stand-in for the drawing database library: the block table of a drawing database, which names its model space block.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class BlockTable
    {
        private readonly Database m_database;

        internal BlockTable(Database database) { m_database = database; }

        public ObjectId this[string name] => name == BlockTableRecord.ModelSpace ? SymbolUtilityServices.GetBlockModelSpaceId(m_database) : new ObjectId();
    }
}

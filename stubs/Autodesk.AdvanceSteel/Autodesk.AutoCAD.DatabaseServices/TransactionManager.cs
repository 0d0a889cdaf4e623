// Stand-in for the drawing database library: starts the transactions of a drawing database.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class TransactionManager
    {
        private readonly Database m_database;

        internal TransactionManager(Database database) { m_database = database; }

        public Transaction StartTransaction() => new Transaction(m_database);
    }
}

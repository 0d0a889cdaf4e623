// Stand-in for the steel repository library: the server that holds the steel engine's databases.
namespace ASRepository
{
    public interface IDatabase
    {
        int DetachDatabase(DbFile file, bool skipChecks);
        int TestConnection(eDatabase database, ref string message);
        string GetDatabasePath(eDatabase database);
    }
}

// Stand-in for the steel repository library: connection strings of the steel engine's databases and what is wrong with one.
using System.IO;

namespace ASRepository
{
    public static class DatabaseDiagnose
    {
        public static string GetConnectionString(eDatabase database) => "AttachDbFilename=" + DatabaseFactory.CreateDatabase().GetDatabasePath(database);

        /// <summary>What keeps the connection from opening; empty when nothing does.</summary>
        public static string Diagnose(string connectionString)
        {
            string path = connectionString.Substring(connectionString.IndexOf('=') + 1);
            return File.Exists(path) ? string.Empty : "The database file " + path + " does not exist.";
        }
    }
}

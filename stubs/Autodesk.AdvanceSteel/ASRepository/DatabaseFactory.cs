// Stand-in for the steel repository library: the database server the steel engine's databases are attached to. No database server runs here: the stand-in finds the engine's databases as files in its data folder, one file per database.
using System.IO;
using Autodesk.AdvanceSteel.ASSettings;

namespace ASRepository
{
    public static class DatabaseFactory
    {
        public static IDatabase CreateDatabase() => new FileDatabase();

        private class FileDatabase : IDatabase
        {
            /// <summary>Nonzero once the file is detached: no server holds it here, so it always is.</summary>
            public int DetachDatabase(DbFile file, bool skipChecks) => 1;

            /// <summary>Nonzero when the database's file is there; else 0 and the message says which file is missing.</summary>
            public int TestConnection(eDatabase database, ref string message)
            {
                string path = GetDatabasePath(database);
                if (File.Exists(path))
                    return 1;
                message = "Database file not found: " + path;
                return 0;
            }

            public string GetDatabasePath(eDatabase database) =>
                Path.Combine(ASSettingsHandler.Instance.GetValue(ASSettingsUtils.ASSettingsPath_MachineEnvironment, "DataPath", "").ToString(), "Databases", database + ".mdf");
        }
    }
}

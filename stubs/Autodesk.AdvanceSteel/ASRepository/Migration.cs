// Stand-in for the steel repository library: the upgrades of the steel engine's databases to this version.
namespace ASRepository
{
    public static class Migration
    {
        public class DatabaseUpdater
        {
            public static DatabaseUpdater Instance { get; } = new DatabaseUpdater();

            /// <summary>Stand-in plumbing: how often the databases were updated and patched.</summary>
            public int Updates { get; private set; }
            public int Patches { get; private set; }

            /// <summary>The engine's schema upgrades are not rebuilt: the databases are taken as they are.</summary>
            public void UpdateAllASDatabases() => Updates++;
            public void PatchAllASDatabases() => Patches++;
        }
    }
}

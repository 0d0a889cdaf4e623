// Stand-in for the steel modelling library: ASRepository.IDatabase, with the members its callers use.
namespace ASRepository
{
    public interface IDatabase
    {
        int DetachDatabase(global::ASRepository.DbFile p0, bool p1);
        int TestConnection(global::ASRepository.eDatabase p0, ref string p1);
        dynamic GetDatabasePath(global::ASRepository.eDatabase p0);
    }
}

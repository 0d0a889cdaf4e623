// Stand-in for the steel modelling library: ASRepository.DatabaseFactory, with the members its callers use.
namespace ASRepository
{
    public partial class DatabaseFactory
    {
        public static global::ASRepository.IDatabase CreateDatabase() { return default; }
    }
}

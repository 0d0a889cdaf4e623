// Stand-in for the steel modelling library: ASRepository.DbFile, with the members its callers use.
namespace ASRepository
{
    public partial class DbFile
    {
        public DbFile() { }
        public DbFile(string p0) { }
    }
}

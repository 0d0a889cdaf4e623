// Stand-in for the steel modelling library: ASRepository.DatabaseDiagnose, with the members its callers use.
namespace ASRepository
{
    public partial class DatabaseDiagnose
    {
        public static string GetConnectionString(global::ASRepository.eDatabase p0) { return default; }
        public static string Diagnose(string p0) { return default; }
    }
}

// Stand-in for the steel modelling library: ASRepository.Migration, with the members its callers use.
namespace ASRepository
{
    public partial class Migration
    {
        public static dynamic DatabaseUpdater { get; set; }
    }
}

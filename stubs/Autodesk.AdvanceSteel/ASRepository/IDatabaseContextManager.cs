// Stand-in for the steel modelling library: ASRepository.IDatabaseContextManager, with the members its callers use.
namespace ASRepository
{
    public interface IDatabaseContextManager
    {
    }
}

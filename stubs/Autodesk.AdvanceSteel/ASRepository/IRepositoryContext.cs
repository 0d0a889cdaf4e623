// Stand-in for the steel modelling library: ASRepository.IRepositoryContext, with the members its callers use.
namespace ASRepository
{
    public interface IRepositoryContext
    {
    }
}

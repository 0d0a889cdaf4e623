// Stand-in for the steel modelling library: ASRepository.IRepository, with the members its callers use.
namespace ASRepository
{
    public interface IRepository<T>
    {
    }
}

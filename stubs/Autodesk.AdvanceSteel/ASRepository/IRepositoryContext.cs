// Stand-in for the steel repository library: the context a repository works in.
namespace ASRepository
{
    public interface IRepositoryContext
    {
    }
}

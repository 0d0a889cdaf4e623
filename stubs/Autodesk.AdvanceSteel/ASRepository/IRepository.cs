// Stand-in for the steel repository library: a repository of entities of one kind.
namespace ASRepository
{
    public interface IRepository<T>
    {
    }
}

// Stand-in for the steel repository library: hands out repositories and their contexts.
namespace ASRepository
{
    public interface IDatabaseContextManager
    {
    }
}

// Stand-in for the steel repository library: a criterion that selects entities of a repository.
namespace ASRepository.Criteria
{
    public interface ICriteria<T>
    {
    }
}

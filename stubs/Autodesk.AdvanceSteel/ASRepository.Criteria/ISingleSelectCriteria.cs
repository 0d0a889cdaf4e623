// Stand-in for the steel repository library: a criterion that selects one entity of a repository.
namespace ASRepository.Criteria
{
    public interface ISingleSelectCriteria<T>
    {
    }
}

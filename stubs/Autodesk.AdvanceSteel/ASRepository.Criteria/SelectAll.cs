// Stand-in for the steel repository library: selects every entity of a repository.
namespace ASRepository.Criteria
{
    public class SelectAll<T> : ICriteria<T>
    {
    }
}

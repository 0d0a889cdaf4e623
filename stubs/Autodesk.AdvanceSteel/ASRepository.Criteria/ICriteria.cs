// Stand-in for the steel modelling library: ASRepository.Criteria.ICriteria, with the members its callers use.
namespace ASRepository.Criteria
{
    public interface ICriteria<T>
    {
    }
}

// Stand-in for the steel modelling library: ASRepository.Criteria.ISingleSelectCriteria, with the members its callers use.
namespace ASRepository.Criteria
{
    public interface ISingleSelectCriteria<T>
    {
    }
}

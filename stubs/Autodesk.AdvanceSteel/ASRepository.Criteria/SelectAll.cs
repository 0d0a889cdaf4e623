// Stand-in for the steel modelling library: ASRepository.Criteria.SelectAll, with the members its callers use.
namespace ASRepository.Criteria
{
    public partial class SelectAll<T>
    {
    }
}

// Stand-in for the steel modelling library: ASRepository.Criteria.SelByPropValue, with the members its callers use.
namespace ASRepository.Criteria
{
    public partial class SelByPropValue<T0, T1>
    {
        public string PropName { get; set; }
        public dynamic Value { get; set; }
    }
}

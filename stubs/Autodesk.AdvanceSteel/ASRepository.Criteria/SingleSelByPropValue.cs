// Stand-in for the steel modelling library: ASRepository.Criteria.SingleSelByPropValue, with the members its callers use.
namespace ASRepository.Criteria
{
    public partial class SingleSelByPropValue<T0, T1>
    {
        public object PropName { get; set; }
        public string Value { get; set; }
    }
}

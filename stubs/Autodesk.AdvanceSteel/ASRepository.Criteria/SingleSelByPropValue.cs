// Stand-in for the steel repository library: selects the one entity whose property has the value.
namespace ASRepository.Criteria
{
    public class SingleSelByPropValue<T, TValue> : ISingleSelectCriteria<T>
    {
        public string PropName { get; set; }
        public TValue Value { get; set; }
    }
}

// Stand-in for the steel repository library: selects the entities whose property has the value.
namespace ASRepository.Criteria
{
    public class SelByPropValue<T, TValue> : ICriteria<T>
    {
        public string PropName { get; set; }
        public TValue Value { get; set; }
    }
}

// Stand-in for the steel modelling libraries: one value of a condition (a number in the property's unit, or text).
namespace Autodesk.AdvanceSteel.ApplicabilityRanges
{
    public class RuleApplicabilityData
    {
        public object Value { get; set; }
    }
}

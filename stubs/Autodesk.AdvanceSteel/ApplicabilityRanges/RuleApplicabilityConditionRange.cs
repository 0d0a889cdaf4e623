// Stand-in for the steel modelling libraries: a condition that a number lies between a minimum and a maximum.
namespace Autodesk.AdvanceSteel.ApplicabilityRanges
{
    public class RuleApplicabilityConditionRange : RuleApplicabilityCondition
    {
        public RuleApplicabilityConditionRange() { Type = ePropType.kDoubleRange; }

        public RuleApplicabilityData MinVal { get; set; }
        public RuleApplicabilityData MaxVal { get; set; }
    }
}

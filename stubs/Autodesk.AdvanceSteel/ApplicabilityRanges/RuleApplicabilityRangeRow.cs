// Stand-in for the steel modelling libraries: one named range of applicability, its conditions all to be met.
namespace Autodesk.AdvanceSteel.ApplicabilityRanges
{
    public class RuleApplicabilityRangeRow
    {
        public string Key { get; set; }
        public RuleApplicabilityCondition[] Ranges { get; set; } = new RuleApplicabilityCondition[0];
    }
}

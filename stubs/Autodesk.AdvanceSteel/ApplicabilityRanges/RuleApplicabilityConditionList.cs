// Stand-in for the steel modelling libraries: a condition that a value is one of a list.
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.ApplicabilityRanges
{
    public class RuleApplicabilityConditionList : RuleApplicabilityCondition
    {
        public RuleApplicabilityConditionList() { Type = ePropType.List; }

        public IEnumerable<RuleApplicabilityData> Items { get; set; } = new RuleApplicabilityData[0];
    }
}

// Stand-in for the steel modelling libraries: one condition of a range of applicability, on a property of one input element.
namespace Autodesk.AdvanceSteel.ApplicabilityRanges
{
    public abstract class RuleApplicabilityCondition : RuleApplicabilityProperty
    {
        public int ObjectId { get; set; }
    }
}

// Stand-in for the steel modelling libraries: the ranges of applicability of a connection type, one row a named range.
namespace Autodesk.AdvanceSteel.ApplicabilityRanges
{
    public class RuleApplicabilityRangeTable
    {
        public RuleApplicabilityRangeRow[] Rows { get; set; } = new RuleApplicabilityRangeRow[0];
    }
}

// Stand-in for the steel modelling libraries: a property a range of applicability tests, with the kind of values it takes.
using Autodesk.AdvanceSteel.DotNetRoots.Units;

namespace Autodesk.AdvanceSteel.ApplicabilityRanges
{
    public class RuleApplicabilityProperty
    {
        public enum ePropType { kDoubleRange, List }

        public RuleApplicabilityPropertyId PropertyId { get; set; }
        public ePropType Type { get; protected set; }
        public Unit.eUnitType Unit { get; set; }
    }
}

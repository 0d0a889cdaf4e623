// Stand-in for the steel modelling libraries: the ranges of applicability of each connection type, kept for the type while it lives
// (a type with none gets an empty table, which the ranges editor fills).
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.AdvanceSteel.ApplicabilityRanges
{
    public static class ApplicabilityRangesAccess
    {
        private static readonly ConditionalWeakTable<StructuralConnectionHandlerType, RuleApplicabilityRangeTable> s_ranges =
            new ConditionalWeakTable<StructuralConnectionHandlerType, RuleApplicabilityRangeTable>();

        /// <summary>The type's table; no type, a new empty one.</summary>
        public static RuleApplicabilityRangeTable GetRanges(StructuralConnectionHandlerType type) =>
            type == null ? new RuleApplicabilityRangeTable() : s_ranges.GetValue(type, _ => new RuleApplicabilityRangeTable());
    }
}

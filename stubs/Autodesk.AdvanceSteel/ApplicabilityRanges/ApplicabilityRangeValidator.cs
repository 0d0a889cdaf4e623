// Stand-in for the steel modelling libraries: checks a connection's load condition (a force or moment between a minimum and a maximum)
// against the forces a force provider gives for the connection's input element under a force path; every end of the member must lie
// in the range. The stand-in checks load conditions only: other properties have no data here.
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.AdvanceSteel.ApplicabilityRanges
{
    public static class ApplicabilityRangeValidator
    {
        public static eValidationResult Validate(StructuralConnectionHandler connection, RuleApplicabilityCondition condition, string addInName, string path)
        {
            var ids = connection.GetConnectedElementIds();
            if (!(condition is RuleApplicabilityConditionRange range) || condition.PropertyId?.ObjectPropertyGroup != (int)RuleApplicabilityPropertyId.ePropertyGroup.Load
                || condition.ObjectId < 0 || condition.ObjectId >= ids.Count
                || !(ForceProviderAddInManager.GetInstance().GetAddIn(addInName) is IForceProviderAddIn provider))
                return eValidationResult.kNoData;
            var forces = provider.GetMemberForces(connection.Document, path, ids[condition.ObjectId]);
            if (forces.Count == 0)
                return eValidationResult.kNoData;
            double min = System.Convert.ToDouble(range.MinVal.Value), max = System.Convert.ToDouble(range.MaxVal.Value);
            return forces.Select(end => Component(end, (RuleApplicabilityPropertyId.eLoadProperties)condition.PropertyId.ObjectPropertySubGroup))
                .All(value => value >= min && value <= max) ? eValidationResult.kPass : eValidationResult.kFail;
        }

        private static double Component(MemberForces end, RuleApplicabilityPropertyId.eLoadProperties property)
        {
            switch (property)
            {
                case RuleApplicabilityPropertyId.eLoadProperties.kFx: return end.Force.X;
                case RuleApplicabilityPropertyId.eLoadProperties.kFy: return end.Force.Y;
                case RuleApplicabilityPropertyId.eLoadProperties.kFz: return end.Force.Z;
                case RuleApplicabilityPropertyId.eLoadProperties.kMx: return end.Moment.X;
                case RuleApplicabilityPropertyId.eLoadProperties.kMy: return end.Moment.Y;
                default: return end.Moment.Z;
            }
        }
    }
}

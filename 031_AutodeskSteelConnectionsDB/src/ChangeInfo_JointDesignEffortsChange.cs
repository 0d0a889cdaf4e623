/*
 * A queued change that, when executed, sets the design efforts of the joint under its single
 * target id for the module and standard named by the module-norm id. It does this through
 * ChangesFromRvtImpl instead of the base deletion, and ReportChanges reports the joint as a hard
 * change, not as erased.
 */
using System;
using System.Collections.Generic;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.StructuralAnalysis;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>Sets the design efforts of a joint for one design module and standard.</summary>
    internal class ChangeInfo_JointDesignEffortsChange : ChangeInfo_BasicChange
    {
        private readonly string _moduleNormId;
        private readonly Effort[] _efforts;

        public ChangeInfo_JointDesignEffortsChange(Guid asUid, string moduleNormId, ref Effort[] efforts, ICollection<ElementId> materialIds)
            : base(SteelElementChangeType.kJointDesignChanged, asUid)
        {
            _moduleNormId = moduleNormId;
            // The array is kept by reference, so later edits to it by the caller reach Execute.
            _efforts = efforts;
        }

        internal override bool Execute(Document doc) =>
            ChangesFromRvtImpl.ChangeJointDesignEffortsImpl(doc, TargetGuid, _efforts, _moduleNormId);

        internal override void ReportChanges(RegenClosure rc)
        {
            rc.AddChangedItems(TargetSteelElementIds, RegenInfo.eRegenReason.kHardChange);
        }
    }
}

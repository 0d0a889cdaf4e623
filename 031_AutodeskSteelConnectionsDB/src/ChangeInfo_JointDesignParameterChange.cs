/*
 * A queued change that, when executed, hands the design parameter filer and the module-norm id of
 * the joint under its single target id to ChangesFromRvtImpl, replacing the base deletion.
 * ReportChanges reports the joint as a hard change instead of as erased.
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
    /// <summary>Sets the design parameters of a joint for one design module and standard.</summary>
    internal class ChangeInfo_JointDesignParameterChange : ChangeInfo_BasicChange
    {
        private readonly string _moduleNormId;
        private readonly IFiler _jointDesignFiler;

        public ChangeInfo_JointDesignParameterChange(Guid asUid, string moduleNormId, ref IFiler jointDesignFiler, ICollection<ElementId> materialIds)
            : base(SteelElementChangeType.kJointDesignChanged, asUid)
        {
            _moduleNormId = moduleNormId;
            // Only the reference to the filer is kept, so the filer's contents at Execute time are
            // what get applied.
            _jointDesignFiler = jointDesignFiler;
        }

        internal override bool Execute(Document doc) =>
            ChangesFromRvtImpl.ChangeJointDesignParameterImpl(doc, TargetGuid, _jointDesignFiler, _moduleNormId);

        internal override void ReportChanges(RegenClosure rc)
        {
            rc.AddChangedItems(TargetSteelElementIds, RegenInfo.eRegenReason.kHardChange);
        }
    }
}

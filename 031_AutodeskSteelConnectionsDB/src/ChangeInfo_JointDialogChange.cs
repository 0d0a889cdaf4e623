/*
 * Applies the joint properties held in a memory filer, as edited in the joint dialog, to the joint
 * under its single target id through ChangesFromRvtImpl. It reports that joint as a hard change
 * rather than as erased.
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
    /// <summary>Sets the joint properties edited in the joint dialog.</summary>
    internal class ChangeInfo_JointDialogChange : ChangeInfo_BasicChange
    {
        private readonly MemoryFiler _jointFiler;

        public ChangeInfo_JointDialogChange(Guid asUid, ref MemoryFiler jointFiler)
            : base(SteelElementChangeType.kJointChanged, asUid)
        {
            // The filer's contents are read only when Execute runs.
            _jointFiler = jointFiler;
        }

        internal override bool Execute(Document doc) =>
            ChangesFromRvtImpl.SetJointPropertiesImpl(doc, TargetGuid, _jointFiler);

        internal override void ReportChanges(RegenClosure rc)
        {
            rc.AddChangedItems(TargetSteelElementIds, RegenInfo.eRegenReason.kHardChange);
        }
    }
}

/*
 * Runs the joint's own presize or check against an in-memory joint model built from the stored
 * node data, and stores the returned status on the joint.
 */
using System;
using System.Collections.Generic;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>Presizes (kPresizeJoint) or checks (kVerifyJoint) a joint with its design module, at the nodes given; the joint keeps the result.</summary>
    internal class ChangeInfo_JointDesignChange : ChangeInfo_BasicChange
    {
        private readonly List<NodeData> _nodesData;

        public ChangeInfo_JointDesignChange(SteelElementChangeType changeType, Guid asUid, ICollection<ElementId> materialIds, List<NodeData> nodesData)
            : base(changeType, asUid)
        {
            _nodesData = nodesData;
        }

        internal override bool Execute(Document doc)
        {
            // A missing object, or one that is not a UserAutoConstructionObject, fails the change
            // without touching anything.
            if (!(SteelModelManager.Instance.GetASObject(doc, TargetGuid) is UserAutoConstructionObject joint))
                return false;
            using (var memJoint = new MemorySMJoint(joint, doc, null, _nodesData))
            {
                // Only kPresizeJoint presizes. Every other change type, kVerifyJoint included,
                // runs the check, and the out results are discarded.
                joint.CheckStatus = ChangeType == SteelElementChangeType.kPresizeJoint
                    ? joint.PresizeJoint(memJoint, out _, out _)
                    : joint.CheckJoint(memJoint, out _, out _);
            }
            joint.markChanged(false);
            // Returns true whatever status the presize or check gave; only a missing joint gives
            // false.
            return true;
        }

        internal override void ReportChanges(RegenClosure rc)
        {
            rc.AddChangedItems(TargetSteelElementIds, RegenInfo.eRegenReason.kHardChange);
        }
    }
}

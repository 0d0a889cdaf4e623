/*
 * Turns the stored flag on or off on the joint under the single target id and marks the joint
 * changed. A missing joint, or an object of another type, makes Execute return false.
 */
using System;
using System.Collections.Generic;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>Whether a joint's design uses the detailed torsors of its members' ends.</summary>
    internal class ChangeInfo_JointDesignModuleUseDetailedTorsorsChange : ChangeInfo_BasicChange
    {
        private readonly int _useDetailedTorsors;

        public ChangeInfo_JointDesignModuleUseDetailedTorsorsChange(Guid asUid, int useDetailedTorsors, ICollection<ElementId> materialIds)
            : base(SteelElementChangeType.kJointDesignChanged, asUid)
        {
            _useDetailedTorsors = useDetailedTorsors;
        }

        internal override bool Execute(Document doc)
        {
            if (!(SteelModelManager.Instance.GetASObject(doc, TargetGuid) is UserAutoConstructionObject joint))
                return false;
            // Any nonzero value counts as true: 1 or 2 sets it, and only 0 clears it.
            joint.UseDetailedTorsors = _useDetailedTorsors != 0;
            joint.markChanged(false);
            return true;
        }

        internal override void ReportChanges(RegenClosure rc)
        {
            // Reported as a hard change, not as the base class's erase.
            rc.AddChangedItems(TargetSteelElementIds, RegenInfo.eRegenReason.kHardChange);
        }
    }
}

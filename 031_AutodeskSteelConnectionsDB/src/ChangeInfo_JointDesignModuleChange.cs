/*
 * Sets the design module of the joint under its single target id directly on the steel object,
 * then marks the joint changed. ReportChanges reports the target as a hard change in place of the
 * base class's erase.
 */
using System;
using System.Collections.Generic;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>Chooses the design module (by its internal name) that checks a joint.</summary>
    internal class ChangeInfo_JointDesignModuleChange : ChangeInfo_BasicChange
    {
        private readonly string _moduleInternalName;

        public ChangeInfo_JointDesignModuleChange(Guid asUid, string moduleInternalName, ICollection<ElementId> materialIds)
            : base(SteelElementChangeType.kJointDesignChanged, asUid)
        {
            _moduleInternalName = moduleInternalName;
        }

        internal override bool Execute(Document doc)
        {
            // A null or empty module name fails the change in the same way as a missing joint, so
            // this change never clears an existing module.
            if (!(SteelModelManager.Instance.GetASObject(doc, TargetGuid) is UserAutoConstructionObject joint) || string.IsNullOrEmpty(_moduleInternalName))
                return false;
            joint.NSAModuleInternalName = _moduleInternalName;
            joint.markChanged(false);
            return true;
        }

        internal override void ReportChanges(RegenClosure rc)
        {
            rc.AddChangedItems(TargetSteelElementIds, RegenInfo.eRegenReason.kHardChange);
        }
    }
}

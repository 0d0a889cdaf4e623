/*
 * A queued change that, when executed, changes the type or input objects of an existing joint
 * found by its connection element id, and the joint's old steel id is its single target. Execute
 * passes the new joint name, the inputs, the extra input points, the filer taken from the type and
 * two flags to ChangesFromRvtImpl in place of the base deletion. ReportChanges reports the old id
 * as a hard change.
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
    /// <summary>Changes the type or the input objects of a joint.</summary>
    internal class ChangeInfo_JointTypeOrInputChange : ChangeInfo_BasicChange
    {
        private readonly string _jointName;
        private readonly List<Tuple<Guid, Point3d>> _inputs;
        private readonly ElementId _connectionId;
        private readonly IFiler _filerFromType;
        private readonly bool _typeChanged;
        private readonly bool _tryToOverrideFilerFromType;
        private readonly List<ConnectionInputPoint> _additionalInputPoints;

        public ChangeInfo_JointTypeOrInputChange(Guid oldAsUid, string jointName, ref List<Tuple<Guid, Point3d>> inputs, ElementId connectionId, ref IFiler filerFromType, bool typeChanged, bool tryToOverrideFilerFromType, ref List<ConnectionInputPoint> additionalInputPoints)
            : base(SteelElementChangeType.kJointChanged, oldAsUid)
        {
            _jointName = jointName;
            _inputs = inputs;
            _connectionId = connectionId;
            _filerFromType = filerFromType;
            _typeChanged = typeChanged;
            _tryToOverrideFilerFromType = tryToOverrideFilerFromType;
            _additionalInputPoints = additionalInputPoints;
        }

        /// <summary>
        /// The arguments follow a different order than the fields: the connection id and the joint
        /// name come before the old id from TargetGuid.
        /// </summary>
        internal override bool Execute(Document doc) =>
            ChangesFromRvtImpl.JointTypeOrInputChanged(doc, _connectionId, _jointName, TargetGuid, _inputs, _filerFromType, _typeChanged, _tryToOverrideFilerFromType, _additionalInputPoints);

        internal override void ReportChanges(RegenClosure rc)
        {
            rc.AddChangedItems(TargetSteelElementIds, RegenInfo.eRegenReason.kHardChange);
        }
    }
}

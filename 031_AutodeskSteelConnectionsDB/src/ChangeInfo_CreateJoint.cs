/*
 * A queued change that, when executed, creates a joint of a named type with its parameter filer,
 * input objects and extra input points, under the steel id passed as its single target. Execute
 * replaces the base deletion with a call to ChangesFromRvtImpl, and ReportChanges marks the target
 * as a hard change, not as erased.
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
    /// <summary>Creates a joint of the given type on its input objects.</summary>
    internal class ChangeInfo_CreateJoint : ChangeInfo_BasicChange
    {
        private readonly string _jointName;
        private readonly IFiler _jointParams;
        private readonly List<Tuple<Guid, Point3d>> _inputs;
        private readonly ElementId _handlerId;
        private readonly List<ConnectionInputPoint> _additionalInputPoints;

        public ChangeInfo_CreateJoint(Guid asUid, string jointName, ref IFiler jointParams, ref List<Tuple<Guid, Point3d>> inputs, ElementId handlerId, ref List<ConnectionInputPoint> additionalInputPoints)
            : base(SteelElementChangeType.kCreateJoint, asUid)
        {
            _jointName = jointName;
            // Only references to the filer and the lists are kept, and nothing is copied here.
            _jointParams = jointParams;
            _inputs = inputs;
            _handlerId = handlerId;
            _additionalInputPoints = additionalInputPoints;
        }

        /// <summary>
        /// TargetGuid is the one id the constructor added.
        /// </summary>
        internal override bool Execute(Document doc) =>
            ChangesFromRvtImpl.CreateJoint(doc, TargetGuid, _handlerId, _jointName, _jointParams, _inputs, _additionalInputPoints);

        internal override void ReportChanges(RegenClosure rc)
        {
            rc.AddChangedItems(TargetSteelElementIds, RegenInfo.eRegenReason.kHardChange);
        }
    }
}

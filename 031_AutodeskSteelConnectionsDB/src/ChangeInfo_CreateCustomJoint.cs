/*
 * A queued change that, when executed, builds a custom joint from a named template and template
 * file at an origin on the given input objects, under the steel id passed as its single target.
 * Execute hands all stored values to ChangesFromRvtImpl instead of deleting the targets as the
 * base change does, and ReportChanges reports the joint as a hard change rather than as erased.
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
    /// <summary>Creates a custom joint from its template on its input objects.</summary>
    internal class ChangeInfo_CreateCustomJoint : ChangeInfo_BasicChange
    {
        private readonly string _templateName;
        private readonly string _templateFile;
        private readonly List<Tuple<Guid, Point3d>> _inputs;
        private readonly Point3d _origin;
        private readonly ElementId _handlerId;

        public ChangeInfo_CreateCustomJoint(Guid asUid, string templateName, string templateFile, ref List<Tuple<Guid, Point3d>> inputs, ref Point3d origin, ElementId handlerId)
            : base(SteelElementChangeType.kCreateJoint, asUid)
        {
            _templateName = templateName;
            _templateFile = templateFile;
            // The list is kept by reference, so edits the caller makes to it before Execute are
            // seen.
            _inputs = inputs;
            _origin = origin;
            _handlerId = handlerId;
        }

        internal override bool Execute(Document doc) =>
            ChangesFromRvtImpl.CreateCustomJoint(doc, TargetGuid, _handlerId, _inputs, _origin, _templateName, _templateFile);

        internal override void ReportChanges(RegenClosure rc)
        {
            rc.AddChangedItems(TargetSteelElementIds, RegenInfo.eRegenReason.kHardChange);
        }
    }
}

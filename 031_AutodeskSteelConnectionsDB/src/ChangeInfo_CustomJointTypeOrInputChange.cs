/*
 * A queued change that, when executed, switches an existing custom joint, found by its connection
 * element id, to another template or other input objects. The joint's old steel id is its single
 * target. Execute passes everything to ChangesFromRvtImpl in place of the base deletion, and
 * ReportChanges marks the old id as a hard change.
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
    /// <summary>Changes the template or the input objects of a custom joint.</summary>
    internal class ChangeInfo_CustomJointTypeOrInputChange : ChangeInfo_BasicChange
    {
        private readonly string _templateName;
        private readonly string _templateFile;
        private readonly List<Tuple<Guid, Point3d>> _inputs;
        private readonly Point3d _origin;
        private readonly ElementId _connectionId;

        public ChangeInfo_CustomJointTypeOrInputChange(Guid oldAsUid, string templateName, string templateFile, ref List<Tuple<Guid, Point3d>> inputs, ref Point3d origin, ElementId connectionId)
            : base(SteelElementChangeType.kJointChanged, oldAsUid)
        {
            _templateName = templateName;
            _templateFile = templateFile;
            _inputs = inputs;
            _origin = origin;
            _connectionId = connectionId;
        }

        /// <summary>
        /// The argument order differs from the field order: the connection id comes first, then the
        /// old id from TargetGuid, the inputs, the origin, the template name and the template file.
        /// </summary>
        internal override bool Execute(Document doc) =>
            ChangesFromRvtImpl.CustomJointTypeOrInputChanged(doc, _connectionId, TargetGuid, _inputs, _origin, _templateName, _templateFile);

        internal override void ReportChanges(RegenClosure rc)
        {
            rc.AddChangedItems(TargetSteelElementIds, RegenInfo.eRegenReason.kHardChange);
        }
    }
}

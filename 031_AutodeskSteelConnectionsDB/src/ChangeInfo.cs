/*
 * Defines four change records built on ChangeInfo_BasicChange, each holding a payload for one or
 * more target steel element ids: object data, a parameter id and value, a transform, or a user
 * point position. SaveTo writes the base header and then the payload into a MemoryStream. SetFrom
 * reads the fields back from a byte buffer in the same order, advancing the shared index, so the
 * two methods must change together. Constructors that take a ref argument clear the caller's
 * variable so that only the record keeps the payload and disposes it. ReportChanges marks every
 * target as a hard change for regeneration, and Dispose releases the payload once before chaining
 * to the base.
 */
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.DB;
using Autodesk.SteelConnections.ASRvtGeomConversions;
using Autodesk.SteelConnectionsDB.FamilyProfile;
using Autodesk.SteelConnectionsDB.Properties;
using Autodesk.SteelConnectionsDB.Utils;
using Autodesk.SteelConnectionsDB.Worksharing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// Carries a full ObjectData snapshot for one element; Execute hands the first target id and
    /// this data to ChangesFromRvtImpl.UpdateFromImpl.
    /// </summary>
    internal class ChangeInfo_ObjectChange : ChangeInfo_BasicChange
    {
        /// <summary>
        /// Owned by this record and disposed in Dispose; it stays null after the parameterless
        /// constructor until SetFrom fills it.
        /// </summary>
        ObjectData _objectData = null;

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Leaves the payload empty; SetFrom then rebuilds it from a serialized buffer.
        /// </summary>
        public ChangeInfo_ObjectChange () 
            : base(SteelElementChangeType.kUpdateBeam)
        {
            
        }

        /// <summary>
        /// The ref parameter lets the constructor null the caller's reference, so the data has a
        /// single owner that disposes it.
        /// </summary>
        public ChangeInfo_ObjectChange(Guid targetSteelElementId, ref ObjectData objectData)
            : base(SteelElementChangeType.kUpdateBeam, targetSteelElementId)
        {
            _objectData = objectData;

            // ownership has been handed over
            objectData = null;
        }

        /// <summary>
        /// A separate BeamData overload is needed because a ref argument must match the parameter
        /// type exactly; it makes the same ownership handover.
        /// </summary>
        public ChangeInfo_ObjectChange(Guid targetSteelElementId, ref BeamData objectData)
            : base(SteelElementChangeType.kUpdateBeam, targetSteelElementId)
        {
            _objectData = objectData;
            objectData = null;
        }

        public override string Description
        {
            get
            {
                return Resources.ChangeInfo_ObjectChange;
            }
        }

        internal ObjectData ObjData
        {
            get
            {
                return _objectData;
            }
        }

        internal override void SaveTo(MemoryStream ms)
        {
            base.SaveTo(ms);

            // Layout is a 4-byte object type followed by the object's own bytes, so SetFrom can
            // read the type first and choose the concrete class.
            ms.Write(BitConverter.GetBytes((Int32)_objectData.ObjectType), 0, 4);
            byte[] arr = null;
            // SaveTo on the object data allocates and fills arr, and every byte of it is appended
            // after the type.
            _objectData.SaveTo(ref arr);
            ms.Write(arr, 0, arr.Count());
        }

        internal override void SetFrom(byte[] buff, ref int nIdx)
        {
            if (null == buff)
                return;

            base.SetFrom(buff, ref nIdx);

            // Reads the type written by SaveTo at the current index, then moves the index past its
            // 4 bytes.
            var objType = (ObjectData.StructuralObjectType)BitConverter.ToInt32(buff, nIdx);
            nIdx += 4;

            // Beam, ConcreteBeam and FootingContinuous map to BeamData, FootingIsolated to
            // FootingIsolatedData, and Slab, Wall and Plate to PlanarObjectData.
            if (ObjectData.StructuralObjectType.Beam == objType || ObjectData.StructuralObjectType.ConcreteBeam == objType || ObjectData.StructuralObjectType.FootingContinuous == objType)
                _objectData = new BeamData();
            else if (ObjectData.StructuralObjectType.FootingIsolated == objType)
                _objectData = new FootingIsolatedData();
            else if (ObjectData.StructuralObjectType.Slab == objType || ObjectData.StructuralObjectType.Wall == objType || ObjectData.StructuralObjectType.Plate == objType)
                _objectData = new PlanarObjectData();

            // The type is stored on the new instance before its fields are read, so a later SaveTo
            // writes the same type back.
            _objectData.ObjectType = objType;
            _objectData.SetFrom(buff, ref nIdx);
        }

        internal override bool Execute(Document doc)
        {
            // Only the first target is used; FirstOrDefault yields Guid.Empty when the set is
            // empty.
            return ChangesFromRvtImpl.UpdateFromImpl(doc, TargetSteelElementIds.FirstOrDefault(), _objectData);
        }

        internal override void ReportChanges(RegenClosure rc)
        {
            // report everything for regen
            rc.AddChangedItems(TargetSteelElementIds, RegenInfo.eRegenReason.kHardChange);
        }

        /// <summary>
        /// disposedValue makes later calls skip the payload release, but base.Dispose is still
        /// called on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (null != _objectData)
                        _objectData.Dispose();
                }

                _objectData = null;
                disposedValue = true;
            }

            base.Dispose(disposing);
        }

        #endregion
    }

    /// <summary>
    /// Records a parameter id and value for the targets; Execute applies nothing and returns false,
    /// and the change is still reported for regeneration.
    /// </summary>
    internal class ChangeInfo_PropertyChange : ChangeInfo_BasicChange
    {
        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        ElementId _parameterId = ElementId.InvalidElementId;
        ParameterValue _parameterValue = null;

        public ChangeInfo_PropertyChange()
            : base(SteelElementChangeType.kPropChanged)
        {
        }

        /// <summary>
        /// Like the other overloads, it takes ownership by nulling the caller's reference; the
        /// typed overloads exist because ref arguments must match the parameter type exactly.
        /// </summary>
        public ChangeInfo_PropertyChange(Guid targetSteelElementId, ElementId parameterId, ref ParameterValue parameterValue)
            : base(SteelElementChangeType.kPropChanged, targetSteelElementId)
        {
            _parameterId = parameterId;
            _parameterValue = parameterValue;

            parameterValue = null;
        }

        public ChangeInfo_PropertyChange(Guid targetSteelElementId, ElementId parameterId, ref StringParameterValue parameterValue)
            : base(SteelElementChangeType.kPropChanged, targetSteelElementId)
        {
            _parameterId = parameterId;
            _parameterValue = parameterValue;

            parameterValue = null;
        }

        public ChangeInfo_PropertyChange(Guid targetSteelElementId, ElementId parameterId, ref DoubleParameterValue parameterValue)
            : base(SteelElementChangeType.kPropChanged, targetSteelElementId)
        {
            _parameterId = parameterId;
            _parameterValue = parameterValue;

            parameterValue = null;
        }

        public ChangeInfo_PropertyChange(Guid targetSteelElementId, ElementId parameterId, ref IntegerParameterValue parameterValue)
            : base(SteelElementChangeType.kPropChanged, targetSteelElementId)
        {
            _parameterId = parameterId;
            _parameterValue = parameterValue;

            parameterValue = null;
        }

        internal ElementId ParameterId
        {
            get
            {
                return _parameterId;
            }
        }

        internal ParameterValue ParameterValue
        {
            get
            {
                return _parameterValue;
            }
        }

        public override string Description
        {
            get
            {
                return Resources.ChangeInfo_ObjectChange;
            }
        }

        internal override void SaveTo(MemoryStream ms)
        {
            base.SaveTo(ms);

            // The id value is written as 8 bytes, matching the ToInt64 read in SetFrom.
            ms.Write(BitConverter.GetBytes((_parameterId.Value)), 0, 8);

            // The value is serialized into a scratch stream first; only bytes up to Position are
            // copied, because GetBuffer returns the whole internal buffer, which can be longer
            // than the data written.
            using (MemoryStream ms0 = new MemoryStream(10))
            {
                SteelModelUtilities.SaveTo(_parameterValue, ms0);
                ms.Write(ms0.GetBuffer(), 0, (Int32)ms0.Position);
            }
        }

        internal override void SetFrom(byte[] buff, ref int nIdx)
        {
            if (null == buff)
                return;

            base.SetFrom(buff, ref nIdx);

            // Reads the fields in the order SaveTo wrote them: the 8-byte id, then the serialized
            // value.
            var val = BitConverter.ToInt64(buff, nIdx);
            nIdx += 8;
            _parameterId = new ElementId(val);

            _parameterValue = SteelModelUtilities.DeserializeParamValue(buff, ref nIdx);
        }

        internal override bool Execute(Document doc)
        {
            // parameters are not set on beams
            return false;
        }

        internal override void ReportChanges(RegenClosure rc)
        {
            // report everything for regen
            rc.AddChangedItems(TargetSteelElementIds, RegenInfo.eRegenReason.kHardChange);
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_parameterValue != null)
                        _parameterValue.Dispose();
                }

                _parameterValue = null;
                disposedValue = true;
            }

            base.Dispose(disposing);
        }

        #endregion
    }

    /// <summary>
    /// Records a transform to apply to one element or a set of elements; Execute returns false, and
    /// the targets are only reported for regeneration.
    /// </summary>
    internal class ChangeInfo_Transform : ChangeInfo_BasicChange
    {
        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Starts as the identity; the parameterless constructor keeps that value until SetFrom
        /// replaces it.
        /// </summary>
        Transform _transform = Transform.Identity;

        public ChangeInfo_Transform()
            : base(SteelElementChangeType.kTransformBy)
        {
        }

        public ChangeInfo_Transform(Guid targetSteelElementId, ref Transform transform)
            : base(SteelElementChangeType.kTransformBy, targetSteelElementId)
        {
            // Stores a new Transform built from the argument and clears the caller's reference.
            _transform = new Transform(transform);
            transform = null;
        }

        public ChangeInfo_Transform(HashSet<Guid> targetSteelElementIds, ref Transform transform)
            : base(SteelElementChangeType.kTransformBy, targetSteelElementIds)
        {
            _transform = new Transform(transform);
            transform = null;
        }

        public Transform Transform
        {
            get
            {
                return _transform;
            }
            set
            {
                // The setter also builds a new instance from the value instead of keeping the
                // caller's object.
                _transform = new Transform(value);
            }
        }

        public override string Description
        {
            get
            {
                return Resources.ChangeInfo_ObjectChange;
            }
        }

        internal override void SaveTo(MemoryStream ms)
        {
            base.SaveTo(ms);
            SteelModelUtilities.SaveTo(_transform, ms);
        }

        internal override void SetFrom(byte[] buff, ref int nIdx)
        {
            if (null == buff)
                return;

            base.SetFrom(buff, ref nIdx);
            _transform = SteelModelUtilities.DeserializeTrf(buff, ref nIdx);
        }

        internal override bool Execute(Document doc)
        {
            // transforms are not executed from the UI
            return false;
        }

        internal override void ReportChanges(RegenClosure rc)
        {
            // report everything for regen
            rc.AddChangedItems(TargetSteelElementIds, RegenInfo.eRegenReason.kHardChange);
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (null != _transform)
                        _transform.Dispose();
                }

                _transform = null;
                disposedValue = true;
            }

            base.Dispose(disposing);
        }

        #endregion
    }

    /// <summary>
    /// Records a new location for a UserDefinedPoint and applies it to the model in Execute.
    /// </summary>
    internal class ChangeInfo_UserPointPosition : ChangeInfo_BasicChange
    {
        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        Point3d _pos = Point3d.kOrigin;

        public ChangeInfo_UserPointPosition()
            : base(SteelElementChangeType.kSetUserPointPosition)
        {
        }

        public ChangeInfo_UserPointPosition(Guid targetSteelElementId, XYZ pos)
            : base(SteelElementChangeType.kSetUserPointPosition, targetSteelElementId)
        {
            // The Revit XYZ is converted with GeometryConversion.ToPoint and then passed through
            // ScaleToMM before it is stored.
            _pos = GeometryConversion.ScaleToMM(GeometryConversion.ToPoint(pos));
        }

        public Point3d Position
        {
            get
            {
                return _pos;
            }
            set
            {
                _pos = new Point3d(value);
            }
        }

        public override string Description
        {
            get
            {
                return Resources.ChangeInfo_ObjectChange;
            }
        }

        internal override void SaveTo(MemoryStream ms)
        {
            base.SaveTo(ms);
            SteelModelUtilities.SaveTo(_pos, ms);
        }

        internal override void SetFrom(byte[] buff, ref int nIdx)
        {
            if (null == buff)
                return;

            base.SetFrom(buff, ref nIdx);
            _pos = SteelModelUtilities.DeserializePoint3d(buff, ref nIdx);
        }

        /// <summary>
        /// Finds the document's steel attachments, then the first target object; if it is a
        /// UserDefinedPoint, its Point is set to the stored position. It returns false on every
        /// path, because bRegenRequired is never changed.
        /// </summary>
        internal override bool Execute(Document doc)
        {
            bool bRegenRequired = false;

            var steelDoc = SteelModelManager.Instance.GetAttachments(doc);
            if (steelDoc != null)
            {
                var id = TargetSteelElementIds.FirstOrDefault();
                if (id != Guid.Empty)
                {
                    var elem = SteelModelManager.Instance.GetASObject(doc, id) as UserDefinedPoint;
                    if (null != elem)
                        elem.Point = _pos;
                }
            }

            return bRegenRequired;
        }

        internal override void ReportChanges(RegenClosure rc)
        {
            rc.AddChangedItems(TargetSteelElementIds, RegenInfo.eRegenReason.kHardChange);
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing && _pos != null)
                {
                        _pos.Dispose();
                }

                _pos = null;
                disposedValue = true;
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}

// Stand-in for the steel modelling library: an object of the steel construction; may be driven by a joint.
using System;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using System.Linq;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    [Serializable]
    public class ConstructionElement : FilerObject
    {
        private ObjectId m_drivingId = ObjectId.kNull;

        /// <summary>The joint that made this object, none for an object the user made.</summary>
        public PassiveConstructionObject DrivingPassiveConstructionObject
        {
            get => Resolve(new[] { m_drivingId }).FirstOrDefault() as PassiveConstructionObject;
            set => m_drivingId = value?.GetObjectId() ?? ObjectId.kNull;
        }

        public bool HasDrivingPassiveConstructionObject => DrivingPassiveConstructionObject != null;

        /// <summary>Moves the object by the transformation; the base object has no geometry of its own.</summary>
        public virtual void TransformBy(Matrix3d transformation) => MarkModified();
    }
}

// Stand-in for the steel modelling library: a feature of a part (a cut, a notch, a hole); knows the part that owns it.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    [Serializable]
    public class FeatureObject : ActiveConstructionElement
    {
        private ObjectId m_ownerId = ObjectId.kNull;

        internal FilerObject Owner
        {
            set => m_ownerId = value?.GetObjectId() ?? ObjectId.kNull;
        }

        public FilerObject GetOwner() => Resolve(new[] { m_ownerId }).FirstOrDefault();

        public override eObjectType Type() => eObjectType.kFeatureObject;

        public override void Accept(Modelling.VisitorBase visitor) => visitor.visit_FeatureObject(this);
    }
}

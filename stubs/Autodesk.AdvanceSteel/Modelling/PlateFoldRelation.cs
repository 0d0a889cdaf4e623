// Stand-in for the steel modelling library: the fold between two faces of a folded plate.
using System;
using System.Linq;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class PlateFoldRelation : ActiveConstructionElement
    {
        private ObjectId m_parentId = ObjectId.kNull;

        public FoldedPlate FoldedPlateParent
        {
            get => Resolve(new[] { m_parentId }).FirstOrDefault() as FoldedPlate;
            set => m_parentId = value?.GetObjectId() ?? ObjectId.kNull;
        }

        public override void Accept(VisitorBase visitor) => visitor.visit_PlateFoldRelation(this);
    }
}

// Stand-in for the steel modelling library: a point the user gave a connection as input.
using System;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class UserDefinedPoint : ActiveConstructionElement
    {
        public Point3d Point { get; set; } = Point3d.kOrigin;

        public override void Accept(VisitorBase visitor) => visitor.visit_UserDefinedPoint(this);
    }
}

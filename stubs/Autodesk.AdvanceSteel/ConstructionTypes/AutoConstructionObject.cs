// Stand-in for the steel modelling library: a joint that builds its objects from a rule.
using System;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    [Serializable]
    public class AutoConstructionObject : PassiveConstructionObject
    {
        public override eObjectType Type() => eObjectType.kUserAutoConstructionObject;

        public override void Accept(Modelling.VisitorBase visitor) => visitor.visit_AutoConstructionObject(this);
    }
}

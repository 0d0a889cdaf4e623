// Stand-in for the steel modelling library: a joint that makes features on the parts it is made on.
using System;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    [Serializable]
    public class ConstructionFeatureRule : PassiveConstructionObject
    {
    }
}

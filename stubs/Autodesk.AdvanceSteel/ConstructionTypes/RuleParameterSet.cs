// Stand-in for the steel modelling library: the saved parameters of a joint's rule.
using System;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    [Serializable]
    public class RuleParameterSet : CADAccess.FilerObject
    {
    }
}

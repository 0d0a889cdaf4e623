// Stand-in for the steel modelling library: the rule a joint is built by.
using System;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class ConstructionRule : CADAccess.FilerObject
    {
    }
}

// Stand-in for the steel modelling library: a fold of a folded plate; its callers only name it.
using System;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class PlateFold : ConstructionTypes.FeatureObject
    {
    }
}

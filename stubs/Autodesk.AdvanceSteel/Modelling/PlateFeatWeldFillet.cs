// Stand-in for the steel modelling library: a weld feature of a plate; its callers only tell it apart.
using System;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class PlateFeatWeldFillet : FeatureObject
    {
    }
}

// Stand-in for the steel modelling library: a special part (a block used as a part).
using System;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class SpecialPart : AtomicElement
    {
    }
}

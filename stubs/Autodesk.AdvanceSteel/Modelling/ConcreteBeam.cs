// Stand-in for the steel modelling library: a concrete beam.
using System;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class ConcreteBeam : Beam
    {
    }
}

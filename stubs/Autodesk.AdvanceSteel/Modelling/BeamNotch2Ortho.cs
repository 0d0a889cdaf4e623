// Stand-in for the steel modelling library: an orthogonal cope of a beam end.
using System;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class BeamNotch2Ortho : BeamNotch
    {
    }
}

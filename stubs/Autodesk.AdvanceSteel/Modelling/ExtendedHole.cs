// Stand-in for the steel modelling library: a countersunk or tapped hole.
using System;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class ExtendedHole : Hole
    {
        public ExtendedHole(double diameter) : base(diameter) { }

        public override eHoleType Type => eHoleType.kLongExtended;
        public double Alpha_e { get; set; }
        public double SunkDepth { get; set; }
        public bool IsTappingRight { get; set; }
        public double HeadDiameter { get; set; }
    }
}

// Stand-in for the steel modelling library: a countersunk, headed, tapped or angled hole.
using System;

namespace Autodesk.AdvanceSteel.Contours
{
    [Serializable]
    public class ExtendedHole : Hole
    {
        public ExtendedHole(eHoleType type, double diameter) : base(type, diameter) { }

        public double Alpha_e { get; set; }
        public double SunkDepth { get; set; }
        public bool IsTappingRight { get; set; }
        public double HeadDiameter { get; set; }
    }
}

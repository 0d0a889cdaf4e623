// Stand-in for the steel modelling library: a notch (cope) of a beam end: its reference length and depth and its corner.
using System;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class BeamNotch : FeatureObject
    {
        public enum eBeamNotchCornerType
        {
            Round,
            Back,
        }

        public double ReferenceLength { get; set; }
        public double ReferenceDepth { get; set; }
        public eBeamNotchCornerType CornerType { get; private set; } = eBeamNotchCornerType.Back;
        public double CornerRadius { get; private set; }

        public void SetCorner(eBeamNotchCornerType cornerType, double radius)
        {
            CornerType = cornerType;
            CornerRadius = radius;
        }
    }
}

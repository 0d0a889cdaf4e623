// Stand-in for the steel modelling library: a cope of a beam end on one side, with its rotations.
using System;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class BeamNotchEx : BeamNotch
    {
        public enum eXRotation
        {
            X,
            Y,
        }

        public BeamNotchEx() { }

        public BeamNotchEx(Beam.eEnd end, Beam.eSide side, double length, double depth)
        {
            End = end;
            Side = side;
            ReferenceLength = length;
            ReferenceDepth = depth;
        }

        public Beam.eEnd End { get; }
        public Beam.eSide Side { get; }
        public double XAngle { get; set; }
        public eXRotation XRotation { get; set; }
        public double ZAngle { get; set; }
        public double AxisAngle { get; set; }
    }
}

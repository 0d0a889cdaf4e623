// Stand-in for the steel modelling library: a straight beam.
using System;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class StraightBeam : Beam
    {
        public StraightBeam() { }

        public StraightBeam(ProfileType profile, Point3d start, Point3d end) : base(profile, start, end) { }
    }
}

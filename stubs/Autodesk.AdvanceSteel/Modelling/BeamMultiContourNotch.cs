// Stand-in for the steel modelling library: a contour cut of a beam at one of its ends.
using System;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class BeamMultiContourNotch : ContourNotch
    {
        public BeamMultiContourNotch() { }

        public BeamMultiContourNotch(Beam beam, Beam.eEnd end, Polyline3d polygon, Vector3d normal, Vector3d referenceDirection)
            : base(polygon, normal, referenceDirection)
        {
            End = end;
        }

        public Beam.eEnd End { get; }

        public override eObjectType Type() => eObjectType.kBeamMultiContourNotch;
    }
}

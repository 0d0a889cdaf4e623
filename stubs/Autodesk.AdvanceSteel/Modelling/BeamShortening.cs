// Stand-in for the steel modelling library: a beam shortened at one end by a length, cut at its angles.
using System;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class BeamShortening : FeatureObject
    {
        public BeamShortening() { }

        public BeamShortening(Beam.eEnd end, double length)
        {
            End = end;
            InsLength = length;
        }

        public Beam.eEnd End { get; }
        public double InsLength { get; set; }
        public double AngleOnY { get; set; }
        public double AngleOnZ { get; set; }

        public override eObjectType Type() => eObjectType.kShorteningEntity;
        protected internal override System.Collections.Generic.IEnumerable<eObjectType> Kinds() => new[] { eObjectType.kBeamShorteningFeatureObject, eObjectType.kFeatureObject };

        /// <summary>The cut's coordinate system: at the owner beam's end moved in by the length, z pointing out of the beam.</summary>
        public Matrix3d GetEcs()
        {
            if (!(GetOwner() is Beam beam))
                return new Matrix3d();
            var start = beam.GetPointAtStart();
            var end = beam.GetPointAtEnd();
            var outward = (End == Beam.eEnd.kStart ? start - end : end - start).Normalize();
            var origin = (End == Beam.eEnd.kStart ? start : end) - outward * InsLength;
            var x = outward.GetPerpVector();
            return new Matrix3d().SetCoordSystem(origin, x, outward.CrossProduct(x), outward);
        }
    }
}

// Stand-in for the steel modelling library: holes made in a part, arranged by an arranger in a coordinate system.
using System;
using Autodesk.AdvanceSteel.Arrangement;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Contours;
using Autodesk.AdvanceSteel.Modelling;

namespace Autodesk.AdvanceSteel.Connection
{
    [Serializable]
    public class ConnectionHoleFeature : FeatureObject
    {
        public Arranger Arranger { get; set; }
        public Hole Hole { get; set; } = new Hole();
        public double Depth { get; set; }
        public Matrix3d CS { get; set; } = new Matrix3d();
        /// <summary>The coordinate system as the holes stand, the same as CS here.</summary>
        public Matrix3d CSExact => CS;

        public void SetHoleType(Hole.eHoleType type) => Hole = Hole.Create(type, Hole?.Diameter ?? 0.0);

        /// <summary>The engine would recut the holes; the stand-in tells the database that the feature changed.</summary>
        public void updateYourself() => MarkModified();

        public override eObjectType Type() => eObjectType.kConnectionHoleFeature;

        public override void Accept(VisitorBase visitor) => visitor.visit_ConnectionHoleFeature(this);
    }
}

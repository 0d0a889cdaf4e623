// Stand-in for the steel modelling library: a pattern of screw bolts, their standard, grade, assembly and lengths.
using System;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class ScrewBoltPattern : BoltPattern
    {
        protected ScrewBoltPattern() { }

        protected ScrewBoltPattern(Point3d center, Vector3d xDirection, Vector3d yDirection) : base(center, xDirection, yDirection) { }

        public string BoltAssembly { get; set; }
        public double ScrewDiameter { get; set; } = 20.0;
        public double ScrewLength { get; set; }
        public double BindingLength { get; set; }
        public double BindingLengthAddition { get; set; }
        public double HoleTolerance { get; set; } = 2.0;
        public bool IgnoreMaxGap { get; set; }
        public eAssemblyLocation AssemblyLocation { get; set; }

        public override eObjectType Type() => eObjectType.kScrewBoltPattern;
        protected internal override System.Collections.Generic.IEnumerable<eObjectType> Kinds() => new[] { eObjectType.kBoltPattern };

        public override void Accept(VisitorBase visitor) => visitor.visit_ScrewBoltPattern(this);
    }
}

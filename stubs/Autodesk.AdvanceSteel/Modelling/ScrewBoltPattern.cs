// Stand-in for the steel modelling library: a pattern of screw bolts, their standard, grade, assembly and lengths.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.Connection;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class ScrewBoltPattern : BoltPattern
    {
        private readonly List<HoleDefinition> m_holeDefinitions = new List<HoleDefinition>();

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

        /// <summary>How the hole is made in the connected part of the index (the order of GetConnectedElements); none past the
        /// last part. Until set, a round hole of the screw diameter and the hole tolerance.</summary>
        public HoleDefinition GetHoleDefinition(int index)
        {
            GetConnectedElements(out var parts);
            if (index < 0 || index >= parts.Count())
                return null;
            var definition = index < m_holeDefinitions.Count ? m_holeDefinitions[index] : null;
            return definition?.Copy() ?? new HoleDefinition { HoleDiameter = ScrewDiameter + HoleTolerance, HoleTolerance = HoleTolerance };
        }

        public void SetHoleDefinition(int index, HoleDefinition definition)
        {
            GetConnectedElements(out var parts);
            if (index < 0 || index >= parts.Count())
                throw new ArgumentOutOfRangeException(nameof(index));
            while (m_holeDefinitions.Count <= index)
                m_holeDefinitions.Add(null);
            m_holeDefinitions[index] = definition.Copy();
            MarkModified();
        }

        /// <summary>The holes the pattern makes, one feature in each part it connects (a plate's as deep as it is thick), as their definitions say.</summary>
        public void GetHoles(out ConnectionHoleFeature[] holes)
        {
            GetConnectedElements(out var parts);
            holes = parts.Select((id, index) =>
            {
                var part = Resolve(new[] { id }).FirstOrDefault();
                return new ConnectionHoleFeature { Owner = part, Arranger = Arranger, CS = CS, Depth = (part as Plate)?.Thickness ?? 0.0, Hole = GetHoleDefinition(index).MakeHole() };
            }).ToArray();
        }

        public override eObjectType Type() => eObjectType.kScrewBoltPattern;
        protected internal override System.Collections.Generic.IEnumerable<eObjectType> Kinds() => new[] { eObjectType.kBoltPattern };

        public override void Accept(VisitorBase visitor) => visitor.visit_ScrewBoltPattern(this);
    }
}

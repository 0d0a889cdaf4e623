// Stand-in for the steel modelling libraries: the editable definition of a hole a bolt pattern makes in one part (type, tolerance, slot, countersink).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AdvanceSteel.Connection
{
    public class HoleData
    {
        public HoleData(bool isAnchor)
        {
            IsAnchor = isAnchor;
            Angles = new List<AngleData>
            {
                new AngleData("60°", Math.PI / 3),
                new AngleData("90°", Math.PI / 2),
                new AngleData("120°", 2 * Math.PI / 3),
            };
        }

        public bool IsAnchor { get; }
        public int HoleType { get; set; }
        public double BoltDiameter { get; set; }
        public double HoleTolerance { get; set; }

        /// <summary>The bolt's diameter and the hole's tolerance.</summary>
        public double HoleDiameter => BoltDiameter + HoleTolerance;

        public double SlotLength { get; set; }

        /// <summary>True for a horizontal slot.</summary>
        public bool Direction { get; set; }

        public double Offset { get; set; }
        public double SunkDepth { get; set; }
        public double Alpha_e { get; set; }
        public double HeadDiameter { get; set; }
        public bool Tapping { get; set; }

        public List<AngleData> Angles { get; }

        private AngleData m_selectedAngle;

        /// <summary>The chosen standard angle; choosing one sets the countersink angle.</summary>
        public AngleData SelectedAngle
        {
            get { return m_selectedAngle; }
            set
            {
                m_selectedAngle = value;
                if (value != null) Alpha_e = value.Value;
            }
        }

        /// <summary>The standard angle of this value; null when it is none of them.</summary>
        public AngleData getAngleByValue(double value) => Angles.FirstOrDefault(a => Math.Abs(a.Value - value) < 1e-6);
    }
}

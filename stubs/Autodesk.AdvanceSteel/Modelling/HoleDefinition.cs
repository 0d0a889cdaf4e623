// Stand-in for the steel modelling library: how a bolt pattern's hole is made in one of the parts it connects (type, size, slot, head).
using System;
using Autodesk.AdvanceSteel.Contours;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class HoleDefinition
    {
        /// <summary>Non-zero once the user has set the definition.</summary>
        public int ChangedByUser { get; set; }
        public Hole.eHoleType HoleType { get; set; }
        public double HoleDiameter { get; set; }
        public double HoleTolerance { get; set; }
        public double SlotLength { get; set; }
        public Hole.eSlottedHoleOrientation Direction { get; set; }
        public double SunkDepth { get; set; }
        /// <summary>1 for a right-hand thread.</summary>
        public int Tapping { get; set; }
        public double HeadDiameter { get; set; }
        public double Alpha_e { get; set; }

        internal HoleDefinition Copy() => (HoleDefinition)MemberwiseClone();

        /// <summary>The hole that the definition makes.</summary>
        internal Hole MakeHole()
        {
            var hole = Hole.Create(HoleType, HoleDiameter);
            if (hole is SlottedHole slot)
            {
                slot.SlotLength = SlotLength;
                slot.SlotDirection = Direction == Hole.eSlottedHoleOrientation.horizontal ? SlottedHole.eDirection.HORIZONTAL : SlottedHole.eDirection.VERTICAL;
            }
            else if (hole is ExtendedHole extended)
            {
                extended.SunkDepth = SunkDepth;
                extended.Alpha_e = Alpha_e;
                extended.HeadDiameter = HeadDiameter;
                extended.IsTappingRight = Tapping != 0;
            }
            return hole;
        }
    }
}

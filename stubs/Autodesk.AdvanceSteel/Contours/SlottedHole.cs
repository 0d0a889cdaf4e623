// Stand-in for the steel modelling library: a slotted hole, its slot length and direction.
using System;

namespace Autodesk.AdvanceSteel.Contours
{
    [Serializable]
    public class SlottedHole : Hole
    {
        public enum eDirection
        {
            HORIZONTAL,
            VERTICAL,
            horizontal = HORIZONTAL,
            vertical = VERTICAL,
        }

        public SlottedHole(double diameter) : base(eHoleType.kLong, diameter) { }

        public double SlotLength { get; set; }
        public eDirection SlotDirection { get; set; }

        public override bool IsSameWith(Hole other) =>
            base.IsSameWith(other) && other is SlottedHole slot && Math.Abs(slot.SlotLength - SlotLength) < 1e-9 && slot.SlotDirection == SlotDirection;
    }
}

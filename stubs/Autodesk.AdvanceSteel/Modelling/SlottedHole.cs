// Stand-in for the steel modelling library: a slotted hole, its slot length and direction.
using System;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class SlottedHole : Hole
    {
        public enum eDirection
        {
            HORIZONTAL,
            VERTICAL,
        }

        public SlottedHole(double diameter) : base(diameter) { }

        public override eHoleType Type => eHoleType.kLong;
        public double SlotLength { get; set; }
        public eDirection SlotDirection { get; set; }

        public override bool IsSameWith(Hole other) =>
            base.IsSameWith(other) && other is SlottedHole slot && Math.Abs(slot.SlotLength - SlotLength) < 1e-9 && slot.SlotDirection == SlotDirection;
    }
}

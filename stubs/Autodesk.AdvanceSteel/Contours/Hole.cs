// Stand-in for the steel modelling library: a hole of a hole feature or bolt pattern: its type and diameter.
using System;

namespace Autodesk.AdvanceSteel.Contours
{
    [Serializable]
    public class Hole
    {
        /// <summary>The hole types, each named in the engine's text table from 13620 on. The slot's second and third names
        /// stand last, since a list made of the values stops at a repeated one.</summary>
        public enum eHoleType
        {
            kRound,
            kSquare,
            kDoubleSquare,
            kLongExtended,
            headed,
            tapped,
            extended,
            angled,
            kLong,
            SLOT = kLong,
            slotted = kLong,
        }

        public enum eSlottedHoleOrientation
        {
            horizontal,
            vertical,
        }

        public Hole() : this(0.0) { }

        public Hole(double diameter) : this(eHoleType.kRound, diameter) { }

        protected Hole(eHoleType type, double diameter)
        {
            Type = type;
            Diameter = diameter;
        }

        public double Diameter { get; set; }
        public eHoleType Type { get; }

        /// <summary>Same type and diameter.</summary>
        public virtual bool IsSameWith(Hole other) => other != null && other.Type == Type && Math.Abs(other.Diameter - Diameter) < 1e-9;

        /// <summary>Stand-in plumbing: a hole of the type and diameter, slotted or extended (headed, tapped, angled) as the type says.</summary>
        internal static Hole Create(eHoleType type, double diameter)
        {
            switch (type)
            {
                case eHoleType.kLong:
                    return new SlottedHole(diameter);
                case eHoleType.kLongExtended:
                case eHoleType.headed:
                case eHoleType.tapped:
                case eHoleType.extended:
                case eHoleType.angled:
                    return new ExtendedHole(type, diameter);
                default:
                    return new Hole(type, diameter);
            }
        }
    }
}

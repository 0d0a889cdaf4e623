// Stand-in for the steel modelling library: a hole of a hole feature or bolt pattern: its type and diameter.
using System;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class Hole
    {
        public enum eHoleType
        {
            kRound,
            kSquare,
            kDoubleSquare,
            kLong,
            SLOT = kLong,
            kLongExtended,
        }

        public Hole() : this(0.0) { }

        public Hole(double diameter)
        {
            Diameter = diameter;
        }

        public double Diameter { get; set; }
        public virtual eHoleType Type { get; } = eHoleType.kRound;

        /// <summary>Same type and diameter.</summary>
        public virtual bool IsSameWith(Hole other) => other != null && other.Type == Type && Math.Abs(other.Diameter - Diameter) < 1e-9;

        /// <summary>Stand-in plumbing: a hole of the type with the other hole's diameter.</summary>
        internal static Hole Create(eHoleType type, Hole from)
        {
            double diameter = from?.Diameter ?? 0.0;
            switch (type)
            {
                case eHoleType.kLong:
                    return new SlottedHole(diameter);
                case eHoleType.kLongExtended:
                    return new ExtendedHole(diameter);
                default:
                    return new Hole(diameter);
            }
        }
    }
}

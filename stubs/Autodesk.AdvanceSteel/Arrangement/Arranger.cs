// Stand-in for the steel modelling library: how the bolts, holes or studs of a pattern are arranged: in rows and columns, bounded by a rectangle, or on a circle.
using System;

namespace Autodesk.AdvanceSteel.Arrangement
{
    [Serializable]
    public class Arranger
    {
        public enum eArrangerType
        {
            eUnknown,
            kRows,
            kCols,
            kRowsAndCols,
            kCircleArranger,
            kCircular = kCircleArranger,
            CIRCLE = kCircleArranger,
            kFinitRectangularArranger,
            RECTANGULAR = kFinitRectangularArranger,
            kInfinitRectangularArranger,
            PATTERN = kInfinitRectangularArranger,
        }

        public enum eBoundedSide
        {
            kBoundedRight,
            kBoundedLeft,
            kUpSide,
        }

        public eArrangerType Type { get; protected set; } = eArrangerType.kRowsAndCols;
        public eBoundedSide BoundedSide { get; set; }
        public int Nx { get; set; } = 1;
        public int Ny { get; set; } = 1;
        public double Dx { get; set; }
        public double Dy { get; set; }
        public double Wx { get; set; }
        public double Wy { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public double Radius { get; set; }
        /// <summary>The count of elements: on the circle for a circle arranger, rows times columns else.</summary>
        public int NumberOfElements { get; set; }
    }
}

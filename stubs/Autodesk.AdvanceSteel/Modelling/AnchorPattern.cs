// Stand-in for the steel modelling library: an anchor bolt pattern, on a circle or in a rectangle, with its arrangement.
using System;
using Autodesk.AdvanceSteel.Arrangement;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class AnchorPattern : ScrewBoltPattern
    {
        public enum eOrientationType
        {
            kVertical,
        }

        /// <summary>The sides an anchor pattern's arrangement can be bounded on, as the arranger names them.</summary>
        public static class eBoundedSide
        {
            public const Arranger.eBoundedSide kUpSide = Arranger.eBoundedSide.kUpSide;
        }

        public AnchorPattern() { }

        /// <summary>Anchors on a circle around the center.</summary>
        public AnchorPattern(Point3d center, Vector3d xDirection, Vector3d yDirection) : base(center, xDirection, yDirection)
        {
            ArrangerType = Arranger.eArrangerType.kCircleArranger;
        }

        /// <summary>Anchors in the rectangle of the two opposite corners.</summary>
        public AnchorPattern(Point3d corner, Point3d oppositeCorner, Vector3d xDirection, Vector3d yDirection)
            : base(corner + (oppositeCorner - corner) * 0.5, xDirection, yDirection)
        {
            ArrangerType = Arranger.eArrangerType.kFinitRectangularArranger;
            var diagonal = oppositeCorner - corner;
            ArrangerLength = Math.Abs(diagonal.DotProduct(new Vector3d(xDirection).Normalize()));
            ArrangerHeight = Math.Abs(diagonal.DotProduct(new Vector3d(yDirection).Normalize()));
        }

        public new Arranger.eArrangerType ArrangerType { get; set; }
        public Arranger.eBoundedSide BoundedSide { get; set; }
        public eOrientationType OrientationType { get; set; }
        public string Assembly { get; set; }
        public int NumberOfScrews { get; set; } = 4;
        public double Radius { get; set; } = 100.0;
        public int Nx { get; set; } = 2;
        public int Ny { get; set; } = 2;
        public double Dx { get; set; } = 100.0;
        public double Dy { get; set; } = 100.0;
        public double Wx { get; set; }
        public double Wy { get; set; }
        public double ArrangerLength { get; private set; }
        public double ArrangerHeight { get; private set; }

        public override eObjectType Type() => eObjectType.kAnchorPattern;

        public void SetNumberOfScrews(int count) => NumberOfScrews = count;
        public void SetArrangerLength(double length) => ArrangerLength = length;
        public void SetArrangerHeight(double height) => ArrangerHeight = height;
    }
}

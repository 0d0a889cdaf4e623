// Stand-in for the steel modelling library: a bolt pattern bounded by a rectangle given by two opposite corners; its length and height are the rectangle's sides along its axes.
using System;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class FinitRectScrewBoltPattern : CountableScrewBoltPattern
    {
        public FinitRectScrewBoltPattern() { }

        public FinitRectScrewBoltPattern(Point3d corner, Point3d oppositeCorner, Vector3d xDirection, Vector3d yDirection)
            : base(Middle(corner, oppositeCorner), xDirection, yDirection)
        {
            var diagonal = oppositeCorner - corner;
            Length = Math.Abs(diagonal.DotProduct(new Vector3d(xDirection).Normalize()));
            Height = Math.Abs(diagonal.DotProduct(new Vector3d(yDirection).Normalize()));
        }

        public double Length { get; set; }
        public double Height { get; set; }
        public double Wx { get; set; }
        public double Wy { get; set; }

        private static Point3d Middle(Point3d a, Point3d b) => a + (b - a) * 0.5;
    }
}

// Stand-in for the steel modelling library: bolts on a circle around a center.
using System;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class CircleScrewBoltPattern : ScrewBoltPattern
    {
        public CircleScrewBoltPattern() { }

        public CircleScrewBoltPattern(Point3d center, Vector3d xDirection, Vector3d yDirection) : base(center, xDirection, yDirection) { }

        public double Radius { get; set; } = 100.0;
        public int NumberOfScrews { get; set; } = 4;
    }
}

// Stand-in for the steel modelling library: a bolt pattern of rows and columns, counted and spaced.
using System;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class CountableScrewBoltPattern : ScrewBoltPattern
    {
        protected CountableScrewBoltPattern() { }

        protected CountableScrewBoltPattern(Point3d center, Vector3d xDirection, Vector3d yDirection) : base(center, xDirection, yDirection) { }

        public int Nx { get; set; } = 2;
        public int Ny { get; set; } = 2;
        public double Dx { get; set; } = 70.0;
        public double Dy { get; set; } = 70.0;
    }
}

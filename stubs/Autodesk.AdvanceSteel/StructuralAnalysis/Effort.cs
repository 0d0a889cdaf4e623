// Stand-in for the steel modelling library: the forces and moments on a joint for one load case.
using System;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.StructuralAnalysis
{
    [Serializable]
    public class Effort
    {
        public string LoadCaseName { get; set; } = string.Empty;
        public Vector3d F { get; set; } = new Vector3d();
        public Vector3d M { get; set; } = new Vector3d();
        public double Fx { get; set; }
        public double Fy { get; set; }
        public double Fz { get; set; }
        public double Mx { get; set; }
        public double My { get; set; }
        public double Mz { get; set; }

        public Effort GetCopy() => new Effort
        {
            LoadCaseName = LoadCaseName,
            F = new Vector3d(F),
            M = new Vector3d(M),
            Fx = Fx,
            Fy = Fy,
            Fz = Fz,
            Mx = Mx,
            My = My,
            Mz = Mz,
        };
    }
}

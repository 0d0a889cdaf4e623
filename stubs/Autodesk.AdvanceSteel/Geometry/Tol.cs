// Stand-in for the steel modelling library: the tolerances of a geometric comparison, for points and for vectors.
using System;

namespace Autodesk.AdvanceSteel.Geometry
{
    [Serializable]
    public class Tol
    {
        public Tol() : this(1e-6, 1e-6) { }

        public Tol(double equalPoint, double equalVector)
        {
            EqualPoint = equalPoint;
            EqualVector = equalVector;
        }

        public double EqualPoint { get; }
        public double EqualVector { get; }
    }
}

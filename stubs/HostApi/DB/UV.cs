// Stand-in for the host's API: a point or vector in the two coordinates of a surface.
namespace Autodesk.Revit.DB
{
    public class UV
    {
        public UV() : this(0.0, 0.0) { }

        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }
        public double V { get; }
    }
}

/*
 * Holds the two intersections chosen for one bar, one at its start and one at its end, each with
 * its distance; the constructor only stores the four values given.
 */
using Autodesk.Revit.DB;

namespace FreeFormRebar
{
    class BarIntersectionPair
    {
        public BarIntersectionPair(BarIntersection startIntersection, double startDistance,
            BarIntersection endIntersection, double endDistance)
        {
            StartIntersection = startIntersection;
            StartDistance = startDistance;
            EndIntersection = endIntersection;
            EndDistance = endDistance;
        }

        public BarIntersection StartIntersection { get; set; }
        public double StartDistance { get; set; }
        public BarIntersection EndIntersection { get; set; }
        public double EndDistance { get; set; }
    }
}

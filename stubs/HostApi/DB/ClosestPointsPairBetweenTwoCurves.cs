// Stand-in for the host's API: the closest points of two curves.
namespace Autodesk.Revit.DB
{
    public class ClosestPointsPairBetweenTwoCurves
    {
        public XYZ XYZPointOnFirstCurve { get; set; }
        public XYZ XYZPointOnSecondCurve { get; set; }
        public double ParameterOnFirstCurve { get; set; }
        public double ParameterOnSecondCurve { get; set; }
        public double Distance { get; set; }
    }
}

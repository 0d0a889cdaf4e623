// Stand-in for the host's API: a tolerance of the host's analytical automation, with the range it may take.
namespace Autodesk.Revit.DB.Structure
{
    public class ToleranceParam
    {
        public ToleranceParam(double value, double min, double max, ToleranceType toleranceType)
        {
            Value = value;
            Min = min;
            Max = max;
            ToleranceType = toleranceType;
        }

        public double Value { get; }
        public double Min { get; }
        public double Max { get; }
        public ToleranceType ToleranceType { get; }
    }
}

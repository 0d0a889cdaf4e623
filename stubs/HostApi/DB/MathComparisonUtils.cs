// Stand-in for the host's API: comparisons of numbers within the host's tolerance.
namespace Autodesk.Revit.DB
{
    public static class MathComparisonUtils
    {
        public static bool IsAlmostEqual(double value1, double value2) => System.Math.Abs(value1 - value2) <= XYZ.Tolerance;

        public static bool IsAlmostZero(double value) => IsAlmostEqual(value, 0.0);

        public static bool IsLessThan(double value1, double value2) => value1 < value2 && !IsAlmostEqual(value1, value2);

        public static bool IsLessThanOrAlmostEqual(double value1, double value2) => value1 < value2 || IsAlmostEqual(value1, value2);

        public static bool IsGreaterThanOrAlmostEqual(double value1, double value2) => value1 > value2 || IsAlmostEqual(value1, value2);

        public static bool IsGreaterThan(double value1, double value2) => value1 > value2 && !IsAlmostEqual(value1, value2);
    }
}

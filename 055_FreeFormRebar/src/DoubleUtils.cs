/*
 * Keeps fixed numeric tolerances, handed out through getter methods, plus tolerance-based
 * comparisons of doubles. Every value is a constant except the short-curve length tolerance, a
 * static field shared by all callers that holds 0 until SetShortCurveLenghtTollerance is called.
 * The comparisons build on one another: IsLessOrAlmostEqual combines IsLessThan and AreEqual, and
 * Min and Max pick their result through IsLessOrAlmostEqual.
 */
namespace FreeFormRebar
{
    using System;
    public static class DoubleUtils
    {

        /// <summary>
        /// Default tolerance for IsZero, AreEqual, IsLessThan and IsLessOrAlmostEqual, and the
        /// tolerance that Min and Max pass on.
        /// </summary>
        private const double _tolerance = 0.000000001;
        /// <summary>
        /// Static and mutable. Any reader of ShortCurveLenghtTollerance sees the last value set, or
        /// 0 if nothing has been set.
        /// </summary>
        private static double shortCurveLenghtTollerance;
        private const double _offsetTol = 0.00164041995;
        private const double _cosIsPositive = 0.00000001;
        private const double _coliniarityTol = 0.000001;
        private const double _distToFace = 0.0005233832795;

        private const double _cos3Degree = 0.99862953475;
        private const double _cos40Degree = 0.7660444431;
        private const double _cos83Degree = 0.1218693434;

        private const double _intersectionEpsilon = 0.001;

        private const double _angleEpsilon = 0.1;

        private const int _extendedCurveLengthDiameterMultiplier = 10;

        private const double _sameStartEndPointIsolineTolerance = 0.005;

        private const double _fiveMillimetersTolerance = 0.0164041995;

        private const double _samplePointsTolerance = 0.00256; //0.3 diameters

        private const int _numberOfIsolines = 20;

        private const double _toleranceBetweenHookPlaneNormals = 0.261799;

        private const double _revitAngleEps = 0.0017453292519943296;

        private const double _toleranceBetweenTangentFaces = 0.261799;

        private const double _oneMMTolerance = 0.00328084;

        private const double _extendAngleLimit = 0.0872665;

        private const double _90degreesInRad = 1.57079633;

        public static void SetShortCurveLenghtTollerance(double value)
        {
            // Overwrites the shared value with no range check, so zero or negative values are kept
            // as given.
            shortCurveLenghtTollerance = value;
        }

        public static double ShortCurveLenghtTollerance => shortCurveLenghtTollerance;

        public static double GetExtendAngleLimit()
        {
            return _extendAngleLimit;
        }

        public static double GetToleranceBetweenTangentFaces()
        {
            return _toleranceBetweenTangentFaces;
        }

        public static double GetRevitAngleEps()
        {
            return _revitAngleEps;
        }

        public static double GetToleranceBetweenHookPlaneNormals()
        {
            return _toleranceBetweenHookPlaneNormals;
        }

        public static int GetNumberOfIsolines()
        {
            return _numberOfIsolines;
        }

        /// <summary>
        /// CurveUtils.ExtractSamplePoints reads this value and passes it to OptimizedTessellate,
        /// which uses it to decide when to stop splitting spline portions.
        /// </summary>
        public static double GetSamplePointsTolerance()
        {
            return _samplePointsTolerance;
        }
        public static double Cos3Degree()
        {
            return _cos3Degree;
        }

        public static double Cos40Degree()
        {
            return _cos40Degree;
        }

        public static double Cos83Degree()
        {
            return _cos83Degree;
        }

        /// <summary>
        /// double precision
        /// </summary>
        /// <returns></returns>
        public static double GetSameStartEndPointIsolineTolerance()
        {
            return _sameStartEndPointIsolineTolerance;
        }

        /// <summary>
        /// General splitting treshold
        /// </summary>
        /// <returns></returns>
        public static double SplitTreshold()
        {
            return 0.00328;
        }

        public static double GetIntersectionEpsilon()
        {
            return _intersectionEpsilon;
        }

        public static double GetAngleEpsilon()
        {
            return _angleEpsilon;
        }

        public static double degreesInRad90()
        {
            return _90degreesInRad;
        }

        public static double GetTolerance()
        {
            return _tolerance;
        }

        public static double GetFiveMillimetersTolerance()
        {
            return _fiveMillimetersTolerance;
        }

        public static double GetDistToFaceTolerance()
        { 
            return _distToFace;
        }

        /// <summary>
        /// Compare the double with 0
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static bool IsZero(this double? d, double tolerance = _tolerance)
        {
            if (d == null)
            {
                // A null value counts as not zero, so callers get false instead of an exception.
                return false;
            }
            // The comparison is strict, so a magnitude equal to the tolerance is not zero. With
            // the default 1e-9, the value 1e-9 gives false and 5e-10 gives true. A tolerance of
            // zero or below makes every value non-zero.
            return tolerance > Math.Abs((double) d);
        }

        /// <summary>
        /// The value is converted to double? and passed to the check above, so the null branch is
        /// never taken through this overload.
        /// </summary>
        public static bool IsZero(this double d, double tolerance = _tolerance) => IsZero((double?)d, tolerance);

        public static double PositiveCosine()
        {
            return _cosIsPositive;
        }

        public static double ColiniarityTol()
        {
            return _coliniarityTol;
        }

        public static double GetCollinearityTreshold()
        {
            return 0.9961946980917455;
        }

        /// <summary>
        /// in Feet
        /// </summary>
        /// <returns></returns>
        public static double OffsetTolerance()
        {
            return _offsetTol;
        }

        public static bool AreEqual(double firstValue, double secondValue, double tolerance = _tolerance)
        {
            // Both bounds are open, so the value must lie strictly within tolerance. AreEqual(2.0,
            // 2.5, 0.5) is false because 2.0 is not greater than 2.0. With a tolerance of zero or
            // below it returns false even for identical inputs.
            if (secondValue - tolerance < firstValue && firstValue < secondValue + tolerance)
            {
                return true;
            }

            return false;
        }

        public static int GetExtendedCurveLengthDiameterMultiplier()
        {
            return _extendedCurveLengthDiameterMultiplier;
        }

        public static bool IsLessThan(double firstValue, double secondValue, double tolerance = _tolerance)
        {
            // This is not a strict less-than. It returns true whenever firstValue is at most
            // tolerance above secondValue, so near-equal values pass. With the default tolerance,
            // IsLessThan(1.0 + 5e-10, 1.0) is true.
            if (firstValue - secondValue < tolerance)
            {
                return true;
            }
            return false;
        }

        public static bool IsLessOrAlmostEqual(double firstValue, double secondValue, double tolerance = _tolerance)
        {
            return IsLessThan(firstValue, secondValue, tolerance) || AreEqual(firstValue, secondValue, tolerance);
        }

        public static double Min(this double firstValue, double secondValue, double tolerance = _tolerance)
        {
            // A near-tie resolves to firstValue. Min(2.0 + 5e-10, 2.0) returns 2.0 + 5e-10.
            if (IsLessOrAlmostEqual(firstValue, secondValue, _tolerance))
            {
                return firstValue;
            }
            return secondValue;
        }

        public static double Max(this double firstValue, double secondValue, double tolerance = _tolerance)
        {
            // The arguments are swapped in this test, so a near-tie also returns firstValue.
            // Max(2.0, 2.0 + 5e-10) returns 2.0.
            if (IsLessOrAlmostEqual(secondValue, firstValue, _tolerance))
            {
                return firstValue;
            }
            return secondValue;
        }

        public static double GetOneMmTolerance()
        {
            return _oneMMTolerance;
        }
    }
}

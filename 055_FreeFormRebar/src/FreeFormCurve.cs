/*
 * Models a curve as an ordered list of 3D control points read as a polyline. Its length and sample
 * spacing are measured along the straight segments between points. Its ends are the first and last
 * points. It can be turned into Revit lines or handed to FreeFormCurveUtils.CreateSpline.
 * GetCurves and both resampling methods rewrite ControlPoints in place, so later reads of the
 * length and ends see the changed points.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace FreeFormRebar
{
    public class FreeFormCurve
    {
        /// <summary>
        /// The list reference is fixed but the list itself is mutable; several methods clear and
        /// refill it.
        /// </summary>
        public List<XYZ> ControlPoints { get; }

        /// <summary>
        /// Sum of the straight distances between consecutive points; for example
        /// (0,0,0),(3,0,0),(3,4,0) gives 3 + 4 = 7. Fewer than two points give 0.
        /// </summary>
        public double ApproximateLength
        {
            get
            {
                if (ControlPoints is null || ControlPoints.Count < 2)
                    return 0;

                double length = 0;
                for (var i = 0; i < ControlPoints.Count - 1; i++)
                    length += ControlPoints[i].DistanceTo(ControlPoints[i + 1]);

                return length;
            }
        }

        public FreeFormCurve() => ControlPoints = new List<XYZ>();

        /// <summary>
        /// The points are copied into a new list, so later changes to the caller's list do not
        /// affect the curve; null input returns null.
        /// </summary>
        public static FreeFormCurve Create(IList<XYZ> points)
        {
            if (points is null)
                return null;

            var newFreeFormCurve = new FreeFormCurve();
            newFreeFormCurve.ControlPoints.AddRange(points);
            return newFreeFormCurve;
        }

        public static FreeFormCurve CreateBound(XYZ startPoint, XYZ endPoint)
        {
            if (startPoint is null || endPoint is null)
                return null;

            var newFreeFormCurve = new FreeFormCurve();

            newFreeFormCurve.ControlPoints.Add(startPoint);
            newFreeFormCurve.ControlPoints.Add(endPoint);

            return newFreeFormCurve;
        }

        public static FreeFormCurve CreateBound(Line line)
        {
            if (line is null)
                return null;

            var newFreeFormCurve = new FreeFormCurve();

            newFreeFormCurve.ControlPoints.Add(line.GetEndPoint(0));
            newFreeFormCurve.ControlPoints.Add(line.GetEndPoint(1));

            return newFreeFormCurve;
        }

        public IList<XYZ> GetControlPointsReversed()
        {
            var list = new List<XYZ>(ControlPoints);
            list.Reverse();
            return list;
        }

        /// <summary>
        /// Only 0 (first point) and 1 (last point) are valid; any other index, or an empty list,
        /// returns null. With a single point both ends are the same point.
        /// </summary>
        public XYZ GetEndPoint(int index)
        {
            if (index != 0 && index != 1)
                return null;

            if ((ControlPoints is null) || ControlPoints.Count == 0)
                return null;

            if (index == 0)
                return ControlPoints[0];
            return ControlPoints[ControlPoints.Count - 1];
        }

        public Curve GetCurve() => FreeFormCurveUtils.CreateSpline(ControlPoints);

        /// <summary>
        /// Removes duplicate points permanently, then draws straight lines between the points that
        /// remain. Any point within DoubleUtils.ShortCurveLenghtTollerance of the current line
        /// start is skipped. If anything throws, the lines built so far are discarded and the
        /// single curve from GetCurve is returned instead.
        /// </summary>
        public List<Curve> GetCurves()
        {
            if (ControlPoints is null || ControlPoints.Count < 2)
                return null;

            var distinctControlPoints = ControlPoints
                .Distinct(new XyzEqualityComparer())
                .ToList();

            ControlPoints.Clear();
            ControlPoints.AddRange(distinctControlPoints);
            var curvesList = new List<Curve>();
            try
            {
                var startPoint = ControlPoints[0];
                for (var i = 1; i < ControlPoints.Count; i++)
                {
                    if (startPoint.DistanceTo(ControlPoints[i]) <= DoubleUtils.ShortCurveLenghtTollerance)
                        continue;
                    // When the next-to-last point lies within tolerance of the last, it is
                    // skipped, the line runs straight to the last point and the loop ends.
                    if (i == ControlPoints.Count - 2 && ControlPoints[i].DistanceTo(ControlPoints[i + 1]) <= DoubleUtils.ShortCurveLenghtTollerance)
                    {
                        curvesList.Add(Line.CreateBound(startPoint, ControlPoints[i + 1]));
                        break;
                    }
                    curvesList.Add(Line.CreateBound(startPoint, ControlPoints[i]));
                    startPoint = ControlPoints[i];
                }
            }
            catch
            {
                curvesList.Clear();
                var curve = GetCurve();
                if (curve is null)
                    return null;

                curvesList.Add(curve);
            }
            return curvesList;
        }

        /// <summary>
        /// Replaces the points with numberOfPoints samples spaced evenly by arc length, including
        /// both original ends. Needs at least one control point and numberOfPoints of at least 2,
        /// since the spacing divides by numberOfPoints - 1.
        /// </summary>
        public void TransformControlPointsToSamplePoints(int numberOfPoints)
        {
            var length = ApproximateLength;
            var offset = length / (numberOfPoints - 1);

            var samples = new List<XYZ>();
            samples.Add(ControlPoints[0]);

            // finalOffset is the arc length at the start of segment i; residualOffset is the arc
            // length of the last sample placed.
            var finalOffset = 0.0;
            var residualOffset = 0.0;
            for (int i = 0; i < ControlPoints.Count - 1; i++)
            {
                if (ControlPoints[i].IsAlmostEqualTo(ControlPoints[i + 1]))
                    continue;
                double distanceToPoints = ControlPoints[i].DistanceTo(ControlPoints[i + 1]);
                // Example: segments of 3 and 4 with numberOfPoints 3 give a spacing of 3.5. Since
                // 3.5 lies past the first segment, the sample lands 0.5 into the second. The next
                // target, 7, fails the test, and the end point is appended below. Subtracting the
                // tolerance stops a sample from being placed on a segment's end, so the final
                // point is not added twice.
                while (residualOffset + offset < distanceToPoints + finalOffset - DoubleUtils.GetTolerance())
                {
                    var newOffset = residualOffset + offset - finalOffset;
                    var currentPoint = FreeFormCurveUtils.OffsetPoint(ControlPoints[i], ControlPoints[i + 1] - ControlPoints[i], System.Math.Abs(newOffset));
                    samples.Add(currentPoint);
                    residualOffset += offset;
                }
                finalOffset += distanceToPoints;
            }
            samples.Add(ControlPoints[ControlPoints.Count - 1]);
            ControlPoints.Clear();
            ControlPoints.AddRange(samples);
        }

        /// <summary>
        /// Spacing here is ApproximateLength * paramStep, since the numberOfPoints - 1 factors
        /// cancel. Sampling stops once numberOfPoints samples exist. For example, length 10,
        /// paramStep 0.1 and numberOfPoints 5 give samples at arc lengths 0, 1, 2, 3 and 4. The
        /// last control point is not appended, and fewer samples result if the curve runs out
        /// first.
        /// </summary>
        public void TransformControlPointsToSamplePoints(int numberOfPoints, double paramStep)
        {
            var length = ApproximateLength;
            length = length * (numberOfPoints - 1) * paramStep;
            var offset = length / (numberOfPoints - 1);

            var samples = new List<XYZ>();
            samples.Add(ControlPoints[0]);

            var finalOffset = 0.0;
            var residualOffset = 0.0;
            for (int i = 0; i < ControlPoints.Count - 1; i++)
            {
                if (ControlPoints[i].IsAlmostEqualTo(ControlPoints[i + 1]))
                    continue;

                if (samples.Count == numberOfPoints)
                    break;

                double distanceToPoints = ControlPoints[i].DistanceTo(ControlPoints[i + 1]);
                while (residualOffset + offset < distanceToPoints + finalOffset - DoubleUtils.GetTolerance())
                {
                    var newOffset = residualOffset + offset - finalOffset;
                    var currentPoint = FreeFormCurveUtils.OffsetPoint(ControlPoints[i], ControlPoints[i + 1] - ControlPoints[i], System.Math.Abs(newOffset));
                    samples.Add(currentPoint);
                    if (samples.Count == numberOfPoints)
                        break;
                    residualOffset += offset;
                }
                finalOffset += distanceToPoints;
            }
            ControlPoints.Clear();
            ControlPoints.AddRange(samples);
        }
    }
}

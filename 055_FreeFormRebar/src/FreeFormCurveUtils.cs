/*
 * Static Revit geometry helpers for building and reshaping free-form rebar paths. They turn point
 * lists into Hermite splines, split a FreeFormCurve into straight and curved runs, and further
 * split splines wherever the curvature radius is at or below a bending radius. They also intersect
 * planes with rays, lines and arbitrary curves, and treat a list of curves as one chain measured
 * by cumulative approximate length for tessellation, evaluation and trimming. GetSmartCurves
 * drives SplitCurveOnColinearityCheck and CreateSpline; IntersectWithCurve builds on GetPlaneSide,
 * IntersectWithLine and GetIntersectionPoint; TrimToParam builds on the full Evaluate overload.
 * The class holds no state, so calls need no particular order.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FreeFormRebar
{
    public static class FreeFormCurveUtils
    {
        /// <summary>
        /// Returns a non-periodic Hermite spline through the points after thinning out
        /// near-duplicates. Returns null for a null list, fewer than two points, two nearly
        /// coincident points, or when thinning leaves fewer than two points.
        /// </summary>
        public static HermiteSpline CreateSpline(List<XYZ> points)
        {
            if (points == null || points.Count < 2)
            {
                return null;
            }

            if (points.Count == 2 && points[0].DistanceTo(points[1]) < DoubleUtils.ShortCurveLenghtTollerance)
            {
                return null;
            }

            // The first point is always kept. Each interior point is compared with the last kept
            // point, not with its original neighbour, so a cluster of close points collapses onto
            // the cluster's first member.
            List<XYZ> filteredPoints = new List<XYZ>();
            filteredPoints.Add(points[0]);
            for (int i = 1; i < points.Count - 1; ++i)
            {
                if (filteredPoints[filteredPoints.Count - 1].DistanceTo(points[i]) > DoubleUtils.ShortCurveLenghtTollerance)
                {
                    filteredPoints.Add(points[i]);
                }
            }

            // The final input point is always kept exactly. If the last kept point lies within
            // tolerance of it, that kept point is dropped instead, so the end never moves.
            // Example: kept [A, B], and the end C lies closer to B than the tolerance, so B is
            // removed and the result is [A, C].
            if (filteredPoints[filteredPoints.Count - 1].DistanceTo(points[points.Count - 1]) < DoubleUtils.ShortCurveLenghtTollerance)
            {
                filteredPoints.RemoveAt(filteredPoints.Count - 1);
            }
            filteredPoints.Add(points[points.Count - 1]);

            // This is reached when every point lies within tolerance of the start: the start is
            // removed at the step above, leaving only the end point.
            if (filteredPoints.Count < 2)
            {
                return null;
            }

            return HermiteSpline.Create(filteredPoints, false);
        }
        /// <summary>
        /// Groups the control points into runs and emits one curve per run. A straight run becomes
        /// a single line from its first to its last point, and any other run becomes its own curve.
        /// Consecutive curves are then joined: matching ends are appended as they are, otherwise
        /// both curves are adjusted to a cross point if one is found, otherwise a bridging line is
        /// inserted. Indexes 0, 1 and i+2 are read, so at least four points are expected, which
        /// GetSmartCurves guarantees.
        /// </summary>
        private static List<Curve> SplitCurveOnColinearityCheck(IList<XYZ> controlPoints)
        {

            List<FreeFormCurve> freeFormLines = new List<FreeFormCurve>();

            // This list runs parallel to the runs: entry k says whether run k is straight. The
            // first entry belongs to the initial run, and one more is added each time a run is
            // started, so both lists have the same count once the last run is added below.
            List<bool> bIsFreeFormLineCut = new List<bool>();


            FreeFormCurve freeFormCurve = FreeFormCurve.Create(new List<XYZ> { controlPoints[0], controlPoints[1] });

            // The first flag is set when a new run starts at i with points i and i+1, so that i+1,
            // already consumed, is skipped on the next pass. The second flag is set after a
            // straight run is extended, so that the next non-colinear point closes that run.
            bool bIsLastPointForNextPass = false;
            bool bWasLastPointReplaced = false;

            bIsFreeFormLineCut.Add(false);
            for (int i = 2; i < controlPoints.Count - 2; i++)
            {

                if (bIsLastPointForNextPass)
                {
                    bIsLastPointForNextPass = false;
                    continue;
                }

                // A point that keeps the direction of the run's last two points extends the run
                // and marks it straight.
                if (ArePointsColinear(freeFormCurve.ControlPoints[freeFormCurve.ControlPoints.Count - 2], freeFormCurve.ControlPoints[freeFormCurve.ControlPoints.Count - 1], controlPoints[i]))
                {
                    bIsFreeFormLineCut[bIsFreeFormLineCut.Count - 1] = true;
                    freeFormCurve.ControlPoints.Add(controlPoints[i]);
                    bWasLastPointReplaced = true;
                    continue;
                }

                //if current points are colinear
                bool bIsNextColinear = ArePointsColinear(controlPoints[i], controlPoints[i + 1], controlPoints[i + 2]);
                // A new run starts at i when a straight run has just ended, or when i, i+1 and i+2
                // are colinear. Only the latter case flags the new run as straight.
                if (bWasLastPointReplaced || bIsNextColinear)
                {
                    freeFormLines.Add(freeFormCurve);
                    freeFormCurve = FreeFormCurve.Create(new List<XYZ> { controlPoints[i], controlPoints[i + 1] });
                    bWasLastPointReplaced = false;
                    bIsLastPointForNextPass = true;
                    bIsFreeFormLineCut.Add(bIsNextColinear);
                }
                else
                {
                    freeFormCurve.ControlPoints.Add(controlPoints[i]);
                    bWasLastPointReplaced = false;
                }


            }
            // The loop stops before the last two points. The second-to-last point is added here
            // unless a run started at Count-3 already took it. Example: with 6 points the loop
            // visits i = 2 and 3, and a run started at i = 3 already holds point 4.
            if (!bIsLastPointForNextPass)
            {
                freeFormCurve.ControlPoints.Add(controlPoints[controlPoints.Count - 2]);
            }
            freeFormCurve.ControlPoints.Add(controlPoints[controlPoints.Count - 1]);
            freeFormLines.Add(freeFormCurve);

            List<Curve> outputCurves = new List<Curve>();

            // Straight runs keep only their endpoints, so any intermediate points are dropped from
            // the output geometry.
            for (int i = 0; i < freeFormLines.Count; ++i)
            {
                Curve curve = null;
                if (bIsFreeFormLineCut[i])
                {
                    curve = Line.CreateBound(freeFormLines[i].ControlPoints[0], freeFormLines[i].ControlPoints[freeFormLines[i].ControlPoints.Count - 1]);
                }
                else
                {
                    curve = freeFormLines[i].GetCurve();
                }
                if (outputCurves.Count == 0)
                {
                    outputCurves.Add(curve);
                }
                else
                {
                    //figure out if we can simply connect or something is missing, and how
                    if (outputCurves[outputCurves.Count - 1].GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(0)))
                    {
                        outputCurves.Add(curve);
                    }
                    else
                    {
                        //we need to figure out if the curves were mistakenly not connected or there is something in between
                        XYZ IntersectionPnt = CurveOffset.getCrossPoint(outputCurves[outputCurves.Count - 1], curve,
                            outputCurves[outputCurves.Count - 1].GetEndPoint(0), outputCurves[outputCurves.Count - 1].GetEndPoint(1),
                            curve.GetEndPoint(0), curve.GetEndPoint(1),
                           true);
                        // This flag becomes true only when CurveOffset finds a cross point and
                        // both adjustCurve calls return curves. The previous curve is then
                        // replaced by its adjusted form, followed by the adjusted current curve.
                        // Otherwise a bridge line is tried.
                        bool bDelta = false;
                        if (IntersectionPnt != null)
                        {
                            Curve preLastCurve = CurveOffset.adjustCurve(outputCurves[outputCurves.Count - 1], IntersectionPnt, true);
                            Curve curCurve = CurveOffset.adjustCurve(curve, IntersectionPnt, false);

                            if (preLastCurve != null && curCurve != null)
                            {
                                bDelta = true;
                                outputCurves.RemoveAt(outputCurves.Count - 1);
                                outputCurves.Add(preLastCurve);
                                outputCurves.Add(curCurve);
                            }

                        }
                        if (!bDelta)
                        {
                            // The bridge runs from the previous curve's end to the current curve's
                            // start. If Line.CreateBound throws, the exception is swallowed and
                            // neither the bridge nor the current curve is added.
                            try
                            {
                                Curve delta = Line.CreateBound(outputCurves[outputCurves.Count - 1].GetEndPoint(1), curve.GetEndPoint(0));
                                outputCurves.Add(delta);
                                outputCurves.Add(curve);
                            }
                            catch
                            {

                            }

                        }

                    }

                }
            }
            return outputCurves;
        }
        /// <summary>
        /// Compares the normalized directions p1→p2 and p2→p3. Only the same heading counts as
        /// colinear: (0,0,0),(1,0,0),(2,0,0) gives a dot product of 1 and returns true, while
        /// (0,0,0),(1,0,0),(0.5,0,0) doubles back, gives -1 and returns false.
        /// </summary>
        public static bool ArePointsColinear(XYZ pnt1, XYZ pnt2, XYZ pnt3)
        {
            XYZ dir1 = (pnt2 - pnt1).Normalize();
            XYZ dir2 = (pnt3 - pnt2).Normalize();

            if (DoubleUtils.AreEqual(dir1.DotProduct(dir2), 1, DoubleUtils.ColiniarityTol()))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// The vectors are not normalized here, so the threshold only works as an angle test when
        /// both inputs are unit vectors. Opposite directions give a negative dot product and return
        /// false.
        /// </summary>
        public static bool AreVecsAlmostColinear(XYZ dir1, XYZ dir2)
        {
            if (dir1.DotProduct(dir2) > DoubleUtils.GetCollinearityTreshold())
            {
                return true;

            }
            return false;
        }
        /// <summary>
        /// Moves the point by the given distance along the unit direction, so the direction's
        /// length does not matter. Example: (0,0,0), direction (0,0,5) and offset 2 give (0,0,2). A
        /// negative offset moves backward.
        /// </summary>
        public static XYZ OffsetPoint(this XYZ point, XYZ direction, double offset)
        {
            return point.Add(direction.Normalize().Multiply(offset));
        }

        /// <summary>
        /// Solves N·(O + dD − P) = 0 for d, where O and D are the ray's origin and direction and P
        /// is the plane origin. Returns null when the ray is near-parallel to the plane or the hit
        /// lies behind the ray origin. Example: plane z=0 with normal +Z, origin (0,0,5) and
        /// direction (0,0,-1) give d = 5 and the hit (0,0,0). The same origin with direction
        /// (0,0,1) gives d = -5, so the hit lies behind the origin and null is returned.
        /// </summary>
        public static XYZ IntersectWithRay(
            this Plane planetrf,
            Line ray,
            double epsilon)
        {
            double rDotN = planetrf.Normal.DotProduct(ray.Direction);

            if (Math.Abs(rDotN) < epsilon)
            {
                return null;
            }

            XYZ rp = ray.Origin - planetrf.Origin;

            double rpDotN = -planetrf.Normal.DotProduct(rp);

            double d = rpDotN / rDotN;

            // rp + P equals the ray origin, so this is O + dD.
            XYZ intersect = rp + d * ray.Direction + planetrf.Origin;

            if (DoubleUtils.AreEqual((intersect - ray.Origin).Normalize().DotProduct(ray.Direction.Normalize()), -1))
            {
                return null;
            }
            return intersect;
        }
        /// <summary>
        /// Returns null, not an empty list, for a null curve or when nothing is hit. A line is
        /// solved exactly. Any other curve is sampled at normalized parameters 0, 0.1, …, 1, and
        /// each change of plane side between neighbouring samples is refined into one intersection
        /// point. Crossings are only detected where consecutive samples fall on different sides.
        /// </summary>
        public static List<XYZ> IntersectWithCurve(this Plane planeTrf, Curve curveTrf, double epsilon)
        {
            List<XYZ> vIntersections = new List<XYZ>();
            if (curveTrf == null)
            {
                return null;
            }
            if (curveTrf is Line)
            {
                XYZ lineIntersection = IntersectWithLine(planeTrf, (Line)curveTrf);
                if (lineIntersection == null)
                {
                    return null;
                }
                else
                {
                    vIntersections.Add(lineIntersection);
                    return vIntersections;
                }
            }
            XYZHelper prevXYZHelper = new XYZHelper() { PointTrf = curveTrf.GetEndPoint(0) };
            prevXYZHelper.Side = prevXYZHelper.PointTrf.GetPlaneSide(planeTrf);

            for (double parTrf = 0; parTrf <= 10; parTrf++)
            {
                XYZHelper curXYZHelper = new XYZHelper() { PointTrf = curveTrf.Evaluate(parTrf / 10, true) };
                curXYZHelper.Side = curXYZHelper.PointTrf.GetPlaneSide(planeTrf);

                if (prevXYZHelper.Side != curXYZHelper.Side)
                {
                    vIntersections.Add(GetIntersectionPoint(planeTrf, curveTrf, prevXYZHelper.PointTrf, prevXYZHelper.Side, curXYZHelper.PointTrf, epsilon));
                }

                prevXYZHelper = curXYZHelper;
            }

            // With no side change, the curve may still touch the plane. GetPlaneSide puts on-plane
            // points on the same side as points below, so each endpoint is tested by its distance
            // to the plane with tolerance 1e-9.
            if (vIntersections.Count == 0)
            {
                planeTrf.Project(curveTrf.GetEndPoint(0), out UV uv, out double curDistance);
                if (DoubleUtils.IsZero(curDistance, 1e-09))
                {
                    vIntersections.Add(curveTrf.GetEndPoint(0));
                }

                planeTrf.Project(curveTrf.GetEndPoint(1), out uv, out double nextDistance);
                if (DoubleUtils.IsZero(nextDistance, 1e-09))
                {
                    vIntersections.Add(curveTrf.GetEndPoint(1));
                }
                if (vIntersections.Count > 0)
                {
                    return vIntersections;
                }
                else
                {
                    return null;
                }
            }

            return vIntersections;

        }
        /// <summary>
        /// Refines a crossing between curve points a and b, which lie on opposite sides. Each pass
        /// intersects the chord a–b with the plane and projects that hit back onto the curve.
        /// Whichever end lies on the same side as the projected point is replaced by it, so aSide
        /// stays valid for a throughout. The loop ends when the projection is within epsilon of the
        /// curve. It returns a when the chord becomes too short to build or misses the plane.
        /// </summary>
        private static XYZ GetIntersectionPoint(Plane planeTrf, Curve curveTrf, XYZ aPointTrf, bool aSide, XYZ bPointTrf, double epsilon)
        {
            while (true)
            {
                Line lineTrf = null;
                try
                {
                    lineTrf = Line.CreateBound(aPointTrf, bPointTrf);
                }
                catch
                {
                    return aPointTrf;

                }
                XYZ lineIntersectionPointTrf = IntersectWithLine(planeTrf, lineTrf);
                if (lineIntersectionPointTrf == null)
                {
                    return aPointTrf;
                }

                // The distance from the chord's plane hit to the curve shrinks as the chord
                // tightens around the crossing, which is what makes the loop converge.
                IntersectionResult curveProjection = curveTrf.Project(lineIntersectionPointTrf);
                if (curveProjection.Distance < epsilon)
                {
                    return curveProjection.XYZPoint;
                }
                XYZ cPointTrf = curveProjection.XYZPoint;

                if (aSide == cPointTrf.GetPlaneSide(planeTrf))
                {
                    aPointTrf = cPointTrf;
                }
                else
                {
                    bPointTrf = cPointTrf;
                }
            }
        }
        /// <summary>
        /// Returns true only when the point is more than 1e-9 above the plane along its normal.
        /// Example: for plane z=0 with normal +Z, (0,0,1) gives true, while (0,0,0) and (0,0,-1)
        /// both give false.
        /// </summary>
        public static bool GetPlaneSide(this XYZ pointTrf, Plane planeTrf)
        {
            XYZ relativePointTrf = (pointTrf - planeTrf.Origin);
            return !DoubleUtils.IsLessOrAlmostEqual(relativePointTrf.DotProduct(planeTrf.Normal), 0, 1e-09);
        }


        /// <summary>
        /// Solves for t in P0 + t(P1 − P0) on the plane and accepts t in [0, 1], widened by 1e-9 at
        /// both ends. Example: the segment from (0,0,-1) to (0,0,1) against z=0 gives t = 1/2 and
        /// the point (0,0,0). Segments parallel to the plane, including ones lying in it, return
        /// null.
        /// </summary>
        public static XYZ IntersectWithLine(this Plane planeTrf, Line lineTrf)
        {
            double dirDoTn = planeTrf.Normal.DotProduct(lineTrf.GetEndPoint(1) - lineTrf.GetEndPoint(0));
            if (DoubleUtils.IsZero(dirDoTn, 1e-09))
            {
                return null;
            }
            double t = planeTrf.Normal.DotProduct(planeTrf.Origin - lineTrf.GetEndPoint(0)) / dirDoTn;
            if ((t < 1 || DoubleUtils.AreEqual(t, 1.0, 1e-09)) && t > 0 || DoubleUtils.AreEqual(t, 0.0, 1e-09))
            {
                return lineTrf.GetEndPoint(0) + t * (lineTrf.GetEndPoint(1) - lineTrf.GetEndPoint(0));
            }

            return null;

        }
        /// <summary>
        /// Spaces points evenly by approximate length along the chain. The chain's first start
        /// point and last end point are always included, and the spacing is total length /
        /// (numberOfPoints − 1). Example: lengths 3 and 1 with numberOfPoints 5 give spacing 1.
        /// Points land at parameters 1/3 and 2/3 on the first curve and 0 on the second, and
        /// together with both ends that makes 5 points. Spacing is only approximate on curves whose
        /// normalized parameter does not run in proportion to length.
        /// </summary>
        public static IList<XYZ> CustomTessellate(this IList<Curve> curveList, int numberOfPoints)
        {
            double length = GetTotalLenght(curveList);
            double lengthBetweenPts = length / (numberOfPoints - 1);
            IList<XYZ> vPoints = new List<XYZ>();


            vPoints.Add(curveList[0].GetEndPoint(0));

            double dPrevCurvesLeghth = 0;
            double dCurLength = 0;

            foreach (Curve curve in curveList)
            {
                double curveLenght = curve.ApproximateLength;
                // Subtracting the tolerance stops a point from being placed right on the chain
                // end, which is appended separately below.
                while (dCurLength + lengthBetweenPts < curveLenght + dPrevCurvesLeghth - DoubleUtils.GetTolerance())
                {
                    // Converts the chain distance dCurLength + spacing into the normalized
                    // parameter within this curve: (target − length of earlier curves) / this
                    // curve's length.
                    double curPar = 1 - ((dPrevCurvesLeghth + curveLenght - dCurLength - lengthBetweenPts) / curveLenght);
                    vPoints.Add(curve.Evaluate(curPar, true));
                    dCurLength += lengthBetweenPts;
                }
                dPrevCurvesLeghth += curveLenght;
            }


            vPoints.Add(curveList[curveList.Count - 1].GetEndPoint(1));


            return vPoints;
        }
        /// <summary>
        /// Returns only the point, discarding the tangent, curve index and local parameter.
        /// </summary>
        public static XYZ Evaluate(this IList<Curve> curveList, double parameter)
        {
            int curIdx = -1;
            double param = 0;
            XYZ dirA = new XYZ();
            return Evaluate(curveList, parameter, ref dirA, out curIdx, out param);
        }
        /// <summary>
        /// Returns the point and the unit tangent, discarding the curve index and local parameter.
        /// </summary>
        public static XYZ Evaluate(this IList<Curve> curveList, double parameter, ref XYZ tangent)
        {
            int curIdx = -1;
            double param = 0;
            return Evaluate(curveList, parameter, ref tangent, out curIdx, out param);
        }
        /// <summary>
        /// Maps a 0–1 parameter over the whole chain onto one curve by cumulative approximate
        /// length. It returns that curve's point, its unit first-derivative direction as the
        /// tangent, its index and its normalized local parameter. Example: lengths 2 and 6 with
        /// parameter 0.5 target length 4, which falls on curve 1 at local parameter 1/3. Returns
        /// null when the target exceeds the total length, for instance when the parameter is above
        /// 1.
        /// </summary>
        public static XYZ Evaluate(this IList<Curve> curveList, double parameter, ref XYZ tangent, out int curveIdx, out double dfParamOnCurve)
        {
            curveIdx = -1;
            dfParamOnCurve = 0;

            double dTotalCurveLength = curveList.Sum(xx => xx.ApproximateLength);
            double dParLength = dTotalCurveLength * parameter;
            double dCurCurvesLength = 0;
            for (int i = 0; i < curveList.Count; ++i)
            {
                Curve curCurve = curveList[i];
                if (curCurve == null)
                {
                    continue;
                }
                if (dCurCurvesLength + curCurve.ApproximateLength > dParLength)
                {
                    double dLengthOnCurveLen = dParLength - dCurCurvesLength;
                    double tempPar = dLengthOnCurveLen / curCurve.ApproximateLength;
                    Transform transform = curCurve.ComputeDerivatives(tempPar, true);
                    tangent = transform.BasisX.Normalize();
                    curveIdx = i;
                    dfParamOnCurve = tempPar;
                    return transform.Origin;
                }
                else if (DoubleUtils.AreEqual(dCurCurvesLength + curCurve.ApproximateLength, dParLength))
                {
                    curveIdx = i;
                    dfParamOnCurve = 1.0;
                    Transform transform = curCurve.ComputeDerivatives(1, true);
                    tangent = transform.BasisX.Normalize();
                    return transform.Origin;
                }
                else
                {
                    dCurCurvesLength += curCurve.ApproximateLength;
                }
            }

            return null;

        }

        /// <summary>
        /// Returns clones covering the chain from the parameter point to the end (trimFromStart) or
        /// from the start up to that point. Curves outside the kept range are omitted, and the
        /// input list is left unchanged. Returns null when the parameter cannot be located or any
        /// step throws.
        /// </summary>
        public static List<Curve> TrimToParam(this IList<Curve> curveList, double parameter, bool trimFromStart)
        {
            try
            {
                XYZ normal = new XYZ();
                int curveIdx = -1;
                double dParamOnCurve = 0;
                XYZ pnt = Evaluate(curveList, parameter, ref normal, out curveIdx, out dParamOnCurve);

                if (pnt == null)
                {
                    return null;
                }

                if (curveIdx == -1)
                {
                    return null;
                }


                List<Curve> newCurveList = new List<Curve>();

                if (trimFromStart)
                {
                    Curve firstCurve = curveList[curveIdx].Clone();
                    // MakeBound takes raw parameters, so the normalized local parameter from
                    // Evaluate is converted first.
                    firstCurve.MakeBound(firstCurve.ComputeRawParameter(dParamOnCurve), firstCurve.GetEndParameter(1));
                    newCurveList.Add(firstCurve);

                    for (int i = curveIdx + 1; i < curveList.Count; ++i)
                    {
                        Curve curCurve = curveList[i];
                        newCurveList.Add(curCurve.Clone());
                    }
                }
                else
                {
                    for (int i = 0; i < curveIdx; ++i)
                    {
                        Curve curCurve = curveList[i];
                        newCurveList.Add(curCurve.Clone());
                    }
                    Curve lastCurve = curveList[curveIdx].Clone();
                    lastCurve.MakeBound(lastCurve.GetEndParameter(0), lastCurve.ComputeRawParameter(dParamOnCurve));
                    newCurveList.Add(lastCurve);
                }


                return newCurveList;
            }
            catch
            {

            }

            return null;


        }
        /// <summary>
        /// A null list counts as length 0.
        /// </summary>
        public static double GetTotalLenght(this IList<Curve> curves)
        {
            if (curves == null)
            {
                return 0;
            }
            return curves.Sum(x => x.ApproximateLength);
        }
        /// <summary>
        /// Two curves count as the same when they have the same runtime type and matching endpoints
        /// in either direction. The shape between the ends is not compared, so two arcs sharing
        /// both ends but bulging differently also match.
        /// </summary>
        public static bool isSameCurve(this Curve curve1, Curve curve2)
        {
            if (curve1.GetType() != curve2.GetType())
            {
                return false;
            }
            if (curve1.GetEndPoint(0).IsAlmostEqualTo(curve2.GetEndPoint(0)) &&
                curve1.GetEndPoint(1).IsAlmostEqualTo(curve2.GetEndPoint(1)))
            {
                return true;
            }
            if (curve1.GetEndPoint(0).IsAlmostEqualTo(curve2.GetEndPoint(1)) &&
              curve1.GetEndPoint(1).IsAlmostEqualTo(curve2.GetEndPoint(0)))
            {
                return true;
            }





            return false;

        }
        /// <summary>
        /// Leaves the plane null for lines, for curve types other than arcs, ellipses and Hermite
        /// splines, and for splines that are not planar. Arcs and ellipses use their own normal and
        /// center.
        /// </summary>
        public static void getPlaneOfCurve(this Curve curve, out Plane plane)
        {
            plane = null;

            if (curve as Line != null)
            {
                return;
            }
            Arc tempArc = curve as Arc;
            if (tempArc != null)
            {
                plane = Plane.CreateByNormalAndOrigin(tempArc.Normal, tempArc.Center);
                return;
            }

            Ellipse tempEllipse = curve as Ellipse;
            if (tempEllipse != null)
            {
                plane = Plane.CreateByNormalAndOrigin(tempEllipse.Normal, tempEllipse.Center);
                return;
            }

            HermiteSpline tempSpline = curve as HermiteSpline;
            if (tempSpline == null)
            {
                return;
            }

            XYZ normal = null;
            // The normal comes from the first control point that does not continue the direction
            // of points 0 and 1. If no such point exists, the spline is straight and no plane is
            // produced.
            for (int i = 2; i < tempSpline.ControlPoints.Count; ++i)
            {
                if (!ArePointsColinear(tempSpline.ControlPoints[0], tempSpline.ControlPoints[1], tempSpline.ControlPoints[i]))
                {
                    normal = (tempSpline.ControlPoints[i] - tempSpline.ControlPoints[0]).CrossProduct(tempSpline.ControlPoints[i] - tempSpline.ControlPoints[1]);
                    break;
                }
            }
            if (normal == null)
            {
                return;
            }
            // Every control point must lie in that plane within the default tolerance; one point
            // off the plane leaves the result null.
            for (int i = 2; i < tempSpline.ControlPoints.Count; ++i)
            {
                if (!DoubleUtils.AreEqual((tempSpline.ControlPoints[i] - tempSpline.ControlPoints[0]).DotProduct(normal), 0))
                {
                    return;
                }
            }
            plane = Plane.CreateByNormalAndOrigin(normal, tempSpline.ControlPoints[0]);
            return;


        }
        /// <summary>
        /// With fewer than four control points, the curve is kept whole; otherwise it is first
        /// split into straight and curved runs. Each Hermite spline is then cut at interior control
        /// points whose curvature radius is at most bendingRadius. Lines and other non-spline
        /// curves pass through unchanged.
        /// </summary>
        public static List<Curve> GetSmartCurves(this FreeFormCurve thisCurve, double bendingRadius)
        {
            List<Curve> curvesList = thisCurve.ControlPoints.Count < 4
                ? new List<Curve> { thisCurve.GetCurve() }
                : SplitCurveOnColinearityCheck(thisCurve.ControlPoints);

            List<Curve> splitCurvesList = new List<Curve>();

            foreach (Curve curve in curvesList)
            {
                HermiteSpline tempSpline = curve as HermiteSpline;
                if (tempSpline == null)
                {
                    splitCurvesList.Add(curve);
                    continue;
                }

                List<XYZ> curSplitPoints = new List<XYZ>();

                curSplitPoints.Add(tempSpline.ControlPoints[0]);
                for (int i = 1; i < tempSpline.ControlPoints.Count - 1; ++i)
                {
                    XYZ curSplitPnt = tempSpline.ControlPoints[i];
                    curSplitPoints.Add(curSplitPnt);

                    // The projection gives the control point's raw parameter, which matches the
                    // raw mode used in the ComputeDerivatives call below.
                    IntersectionResult intersectionResult = tempSpline.Project(curSplitPnt);

                    Transform der = tempSpline.ComputeDerivatives(intersectionResult.Parameter, false);
                    // A missing or zero second derivative means the spline has no curvature at
                    // this point, so there is no radius to test and no cut is made.
                    if (der.BasisY == null || der.BasisY.IsZeroLength())
                    {
                        continue;
                    }
                    double curRadius = CurveOffset.getCurvatureRadius(der.BasisX, der.BasisY);
                    if (curRadius > bendingRadius)
                    {
                        continue;
                    }

                    HermiteSpline toAdd = CreateSpline(curSplitPoints);

                    if (toAdd != null)
                    {
                        splitCurvesList.Add(toAdd);
                    }
                    // The cut point starts the next piece, so consecutive pieces share their end
                    // and start points.
                    curSplitPoints.Clear();
                    curSplitPoints.Add(curSplitPnt);

                }

                curSplitPoints.Add(tempSpline.ControlPoints[tempSpline.ControlPoints.Count - 1]);
                HermiteSpline lastSpline = CreateSpline(curSplitPoints);
                if (lastSpline != null)
                {
                    splitCurvesList.Add(lastSpline);
                }
                else
                {
                    HermiteSpline preLastSpline = splitCurvesList[splitCurvesList.Count - 1] as HermiteSpline;
                    preLastSpline = CreateSpline(curSplitPoints);
                    if (preLastSpline != null)
                    {
                        splitCurvesList[splitCurvesList.Count - 1] = preLastSpline;
                    }
                }


            }

            return splitCurvesList;

        }


        /// <summary>
        /// Skips null entries and keeps the first curve on ties, because the comparison is strict.
        /// An empty or all-null list returns null with minLenght left at double.MaxValue.
        /// </summary>
        public static FreeFormCurve GetShortestCurve(this List<FreeFormCurve> curveList, out double minLenght)
        {
            minLenght = double.MaxValue;

            FreeFormCurve curShortesFF = null;
            foreach (FreeFormCurve curve in curveList)
            {
                if (curve == null)
                {
                    continue;
                }

                double currentLenght = curve.ApproximateLength;
                if (currentLenght < minLenght)
                {
                    minLenght = currentLenght;
                    curShortesFF = curve;
                }
            }
            return curShortesFF;
        }
        public static FreeFormCurve GetLongestCurve(this List<FreeFormCurve> curveList, out double maxLenght)
        {
            // double.MinValue is the most negative double, so any real length beats it. An empty
            // or all-null list returns null with this value.
            maxLenght = double.MinValue;

            FreeFormCurve curLongestFF = null;
            foreach (FreeFormCurve curve in curveList)
            {
                if (curve == null)
                {
                    continue;
                }

                double currentLength = curve.ApproximateLength;
                if (currentLength > maxLenght)
                {
                    maxLenght = currentLength;
                    curLongestFF = curve;
                }
            }
            return curLongestFF;
        }

        /// <summary>
        /// Produces one Curve per FreeFormCurve through GetCurve, in the same order.
        /// </summary>
        public static List<Curve> GetCurveList(this List<FreeFormCurve> freeFormLines)
        {
            List<Curve> outputCurveList = new List<Curve>();
            foreach (FreeFormCurve ffc in freeFormLines)
            {
                outputCurveList.Add(ffc.GetCurve());
            }

            return outputCurveList;
        }
    }
}

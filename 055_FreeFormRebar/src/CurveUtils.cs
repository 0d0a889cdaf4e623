using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FreeFormRebar
{
    /// <summary>
    /// Class with geometric utilities methods
    /// </summary>
    public static class CurveUtils
    {
        /// <summary>
        /// Get a list of extra points on the curve according to the number of points provided, beside 
        /// the ones already included of the beginning and the end of the curve
        /// </summary>
        /// <param name="curve">curve for which to compute extra points</param>
        /// <param name="includeCurveEnds">return points at the end of the curve as well. when is a straight line defaults it a curve end points</param>
        /// <param name="numberOfPoints"> number of points to be computed</param>
        /// <returns></returns>
        public static List<XYZ> getExtraPointsOnCurve(this Curve curve, int numberOfPoints, bool includeCurveEnds = false)
        {
            var points = new List<XYZ>();
            // With zero extra points the curve ends are returned whatever includeCurveEnds says.
            if (numberOfPoints == 0)
            {
                return getCurveEnds(curve);
            }

            // Points sit at equal normalized steps of 1/(n+1); with n = 4 the step is 0.2, giving
            // samples at 0.2, 0.4, 0.6 and 0.8.
            var spacingRatio = 1d / (numberOfPoints + 1);
            var parameter = spacingRatio;
            if (includeCurveEnds)   { points.Add(curve.GetEndPoint(0)); }
            // The loop stops once the parameter reaches 1.0, so the end point is only added
            // through includeCurveEnds. Floating accumulation can leave the last step just under
            // 1.0 and add one extra sample near the end.
            do
            {
                points.Add(curve.Evaluate(parameter, true));
                parameter += spacingRatio;
            } while (parameter < 1.0);
            if (includeCurveEnds) { points.Add(curve.GetEndPoint(1)); }

            return points;
        }

        /// <summary>
        /// Return the 2 ends of a curve
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static List<XYZ> getCurveEnds(Curve curve)
        {
            return new List<XYZ>() { curve.GetEndPoint(0), curve.GetEndPoint(1)};
        }
        /// <summary>
        /// Samples seven points on each curve (5 interior plus both ends) and reports true when
        /// none of the checked curve's samples adds a new distinct point. The test is whether it is
        /// covered by the list's points, not whether it matches one curve, so a curve lying along a
        /// longer listed one also counts.
        /// </summary>
        public static bool IsCurveInList(List<Curve> curveList, Curve curveToCheck)
        {
            if(curveList.Count == 0) {  return false; }
            var listPoints = new List<XYZ>();
            foreach(Curve curve in curveList)
            {
                listPoints.AddRange(getExtraPointsOnCurve(curve, numberOfPoints: 5, includeCurveEnds:true));
            }
            // Distinct with XyzEqualityComparer is quadratic, because the comparer's hash code is
            // constant.
            var uniqueListLength = listPoints.Distinct(new XyzEqualityComparer()).ToList().Count;
            listPoints.AddRange(getExtraPointsOnCurve(curveToCheck, numberOfPoints: 5, includeCurveEnds: true));
            var combinedUnique = listPoints.Distinct(new XyzEqualityComparer()).ToList();
            var combinedUniqueLength = combinedUnique.Count;
            return uniqueListLength == combinedUniqueLength;
        }

        /// <summary>
        /// Return all curve ends given a list of curves
        /// </summary>
        /// <param name="curves"></param>
        /// <returns></returns>
        public static List<XYZ> GetEndPointsFromCurves(List<Curve> curves)
        {
            var points = new List<XYZ>();
            if (curves == null || curves.Count == 0)    { return points; }
            foreach (var curve in curves)
            {
                points.AddRange(getCurveEnds(curve));
            }
            return points;
        }

        /// <summary>
        /// get all curves from solid, gives back curves transformed in global space
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="trf"></param>
        /// <returns></returns>
        public static List<Curve> GetAllCurvesFromSolid(Solid solid, Transform trf)
        {
            var curveList = new List<Curve>();
            foreach (var face in solid.Faces)
            {
                curveList.AddRange(GetAllCurvesFromFace((Face)face, trf));
            }

            return curveList;
        }

        /// <summary>
        /// Get all curves from face, gives back transformed curved in the global space.
        /// </summary>
        /// <param name="face"></param>
        /// <param name="trf"></param>
        /// <returns></returns>
        public static List<Curve> GetAllCurvesFromFace(Face face, Transform trf)
        {
            var curveList = new List<Curve>();
            foreach (EdgeArray edgeArr in face.EdgeLoops)
            {
                for (var i = 0; i < edgeArr.Size; i++)
                {
                    var crv = edgeArr[i];
                    curveList.Add(crv.AsCurve());
                }
            }

            // The identity case skips CreateTransformed and returns the edge curves unchanged.
            if (trf == Transform.Identity)
            {
                return curveList;
            }

            var transformedCurveList = new List<Curve>();
            foreach (var crv in curveList)
            {
                var transformedCrv = crv.CreateTransformed(trf);
                transformedCurveList.Add(transformedCrv);
            }

            return transformedCurveList;
        }

        /// <summary>
        /// Computes Curve values corresponding to a specified projection Point
        /// </summary>
        /// <param name="curve">The curve to change</param>
        /// <param name="point">The point on the curve with the tame projection to be located</param>
        /// <param name="projection">A projection of the input point on the curve</param>
        /// <param name="tangent">The tangent at the input point</param>
        public static void getCurveTangentAtPoint(Curve curve, XYZ point, out XYZ projection, out XYZ tangent)
        {
            projection = null;
            tangent = null;
            if (curve == null)
            {
                return;
            }
            // Project may return null, in which case both outputs stay null.
            var results = curve.Project(point);
            if (results != null)
            {
                projection = results.XYZPoint;
                // Project gives a raw parameter, and it is normalized here because the derivatives
                // are requested with normalized: true.
                var derivates = curve.ComputeDerivatives(curve.ComputeNormalizedParameter(results.Parameter), normalized: true);
                if (derivates != null)
                {
                    tangent = derivates.BasisX.Normalize();
                }
            }
        }

        /// <summary>
        /// Returns the distance along the curve at the parameter value given.
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="param"></param>
        /// <param name="normalized"></param>
        /// <returns></returns>
        public static double getDistanceAlongCurveAtParameter(this Curve curve, double param, bool normalized)
        {
            // A normalized parameter of 0.25 on a 10-unit curve gives 2.5. Raw parameters are
            // normalized first, which assumes the distance is proportional to the normalized
            // parameter.
            return normalized ? param * curve.Length : curve.ComputeNormalizedParameter(param) * curve.Length;
        }

        /// <summary>
        /// Compute distance along a set of curves between their start point and the start or end point of the curve passed via 
        /// (iCurve, point, iend)
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="curveIndex"></param>
        /// <param name="point"></param>
        /// <param name="iEnd"></param>
        /// <returns></returns>
        public static double distanceAlongSuccesiveCurvesBetweenPoints(IList<Curve> curves, XYZ point, int curveIndex, int iEnd)
        {
            if (curves == null || curves.Count == 0 || point == null) { return double.NaN; }

            // With iEnd == 0 the sum covers curves 0..curveIndex, measured from the bar start.
            // Otherwise it covers curveIndex..last, measured from the bar end. The curve at
            // curveIndex is counted whole and then corrected by the projection below.
            var start = iEnd == 0 ? 0 : curveIndex;
            var end = iEnd == 0 ? curveIndex : curves.Count - 1;
            var distanceCrvs = curves.IndexRange(start, end).Sum(xx => xx.Length);
            var result = curves[curveIndex].Project(point);
            // NaN is returned when the point does not lie on the chosen curve, which callers must
            // handle. NaN also fails the "dist < distAlongBar" comparison in findHookAlongBar.
            if (result != null && point.IsAlmostEqualTo(result.XYZPoint))
            {
                // If the summed lengths are 10 and the point sits 3 along a curve of length 4:
                // from the end the result is 10 - 3 = 7, and from the start it is 10 - 4 + 3 = 9.
                return iEnd != 0 ? distanceCrvs - getDistanceAlongCurveAtParameter(curves[curveIndex], result.Parameter, false) :
                    distanceCrvs - curves[curveIndex].Length + getDistanceAlongCurveAtParameter(curves[curveIndex], result.Parameter, false);
            }

            return double.NaN;
        }

        /// <summary>
        /// This method verifies if fillets can be used to round corners.
        /// In some cases, the bending radius and curve conformation invalidates the parametric fillets for the curve
        /// </summary>
        /// <param name="initialBar"></param>
        /// <param name="bendingRadius"></param>
        /// <returns></returns>
        public static IList<Curve> ProcessBarForValidFillets(this IList<Curve> initialBar, double bendingRadius)
        {  
            //if bar is null, has no curves or the bending radius is 0 return initial bar
            if (initialBar == null || initialBar.Count == 0 || DoubleUtils.IsZero(bendingRadius) ||
                DoubleUtils.IsZero(bendingRadius) || bendingRadius < 0)
            {
                return initialBar;
            }

            // A single curve has no corners to fillet.
            if (initialBar.Count == 1)
            {
                return initialBar;
            }

            //get bent bar along curves
            var bentBar = new List<Curve>(initialBar).toBentBar(bendingRadius);

            if (bentBar == null)
            {
                return initialBar;
            }

            var idx = 0;
            // The loop may step back one index after a merge, so the previous curve is rechecked
            // against the merged result. The list shrinks on every removal, which lets the loop
            // end.
            while (idx < bentBar.Count)
            {
                //get curve dirs
                var leftDir = getAdjacentDirection(bentBar, idx, 0);

                var rightDir = getAdjacentDirection(bentBar, idx, 1);

                //Check if curve can be bent with the low tollerance
                if (!bentBar[idx].CanBeBent(leftDir, rightDir))
                {
                    var removed = true;
                    //Adjust curves for bending; if a colinear curve was removed check with the previous curve if the 2 curves can be bent.
                    if (AdjustCurvesForBending(bentBar, idx, out removed) && idx > 0 & removed)
                    {
                        idx -= 1;
                        continue;
                    }
                }
                idx += 1;
            }

            if (bentBar.Count <= 0)
            {
                return initialBar;
            }

            //build new curve list
            return bentBar.Select(xx => xx.OriginalCurve).ToList();
        }

        /// <summary>
        /// get adjacent direction oput fo the to use to bend a curve, curves can have like an S shape
        /// </summary>
        /// <param name="bentBar"></param>
        /// <param name="idx"></param>
        /// <param name="iEnd"></param>
        /// <returns></returns>
        static XYZ getAdjacentDirection(IList<BentCurve> bentBar, int idx, int iEnd)
        {
            //if idx is 0 get the derivative at 1 and the bar orientation is toward 0 so we need tangent at 1
            if (iEnd == 0)
            {
                if (idx > 0)
                    return bentBar[idx - 1].OriginalCurve.ComputeDerivatives(1, true).BasisX.Normalize();
            }
            //else if the orientation is toward 1 and we use tangent at 0
            else if (idx < bentBar.Count - 1)
            {
                return bentBar[idx + 1].OriginalCurve.ComputeDerivatives(0, true).BasisX.Normalize();
            }

            return null;
        }

        public static double getRequiredBendingLength(XYZ left, XYZ right, double bendingRadius)
        {
            if(left == null || right == null) { return 0;}
            //get angles between edges
            var halfAngle = right.AngleTo(left) / 2;

            // compute router for angle
            var requiredBendingLength = 0.0;
            if (DoubleUtils.AreEqual(halfAngle, Math.PI / 2) ||
                DoubleUtils.AreEqual(halfAngle, 3 * Math.PI / 2))
            {
                requiredBendingLength = bendingRadius;
            }
            else
            {
                // This is the fillet tangent length R·tan(θ/2). For a 90° turn, halfAngle is π/4,
                // giving R·tan(π/4) = R.
                requiredBendingLength = bendingRadius * Math.Tan(halfAngle);
            }

            return requiredBendingLength;
        }


        private static XYZ getClosestPointBetweenCurves(BentCurve c1, BentCurve c2)
        {
            //if curves are toghether return the shared point
            if (c1.OriginalCurve.GetEndPoint(0).IsAlmostEqualTo(c2.OriginalCurve.GetEndPoint(0)) ||
                c1.OriginalCurve.GetEndPoint(0).IsAlmostEqualTo(c2.OriginalCurve.GetEndPoint(1)))
            {
                return c1.OriginalCurve.GetEndPoint(0);
            }

            if (c1.OriginalCurve.GetEndPoint(1).IsAlmostEqualTo(c2.OriginalCurve.GetEndPoint(0)) ||
                c1.OriginalCurve.GetEndPoint(1).IsAlmostEqualTo(c2.OriginalCurve.GetEndPoint(1)))
            {
                return c1.OriginalCurve.GetEndPoint(1);
            }

            var unionType = getUnionType(c1, c2);
            switch (unionType)
            {
                case CurveUnionType.LineLine:
                    return GeomUtils.getIntersectionPoint(c1.OriginalCurve.GetEndPoint(1), c1.EndDirection, 
                        c2.OriginalCurve.GetEndPoint(0), c2.StartDirection);
                case CurveUnionType.LineArc:
                    // For unions that involve arcs, the midpoint of the gap between the first
                    // curve's end and the second curve's start is used instead of a true
                    // intersection.
                    return (c1.OriginalCurve.GetEndPoint(1) + c2.OriginalCurve.GetEndPoint(0)) / 2;
                case CurveUnionType.ArcLine:
                    return (c1.OriginalCurve.GetEndPoint(1) + c2.OriginalCurve.GetEndPoint(0)) / 2;
                case CurveUnionType.ArcArc:
                    return (c1.OriginalCurve.GetEndPoint(1) + c2.OriginalCurve.GetEndPoint(0)) / 2;
                case CurveUnionType.Else:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns true when the caller may retry. removed = false signals that nothing was merged
        /// and the index must not step back. The list is modified in place.
        /// </summary>
        private static bool AdjustCurvesForBending(IList<BentCurve> bentBar, int idx, out bool removed)
        {
            removed = true;
            var unionType = CurveUnionType.Else;
            var bc1 = idx == 0 ? null : bentBar[idx - 1];
            var bc2 = bentBar[idx];
            var bc3 = idx == bentBar.Count - 1 ? null : bentBar[idx + 1];

            // Any arc among the three neighbours blocks merging for interior curves. End curves
            // still fall through to the collinearity checks below.
            if ((bc1 != null && bc1.CurveType != CurveType.Line) || (bc2 != null && bc2.CurveType != CurveType.Line) || (bc3 != null && bc3.CurveType != CurveType.Line))
            {
                if (idx != 0 && idx != bentBar.Count - 1)
                {
                    //if it`s an arc cannot be overlapped with next curve so remove it. Also don`t check with previous curve because it was checked and we know is not colinear
                    removed = false;
                    return true;
                }
            }

            //if on the first curve, check only with the next curve
            if (idx == 0)
            {
                var v1 = bc2.EndDirection;
                var v2 = bc3.StartDirection;
                if (!FreeFormCurveUtils.AreVecsAlmostColinear(v1, v2))
                {
                    //if it`s an arc cannot be overlapped with next curve so remove it
                    removed = false;
                    return true;
                }

                unionType = getUnionType(bc2, bc3);
                if (MergeCurves(bc2, bc3, unionType))
                {
                    //remove only next curve, the problem that was created was on the first curve
                    bentBar.RemoveAt(idx + 1);
                    return true;
                }
            }

            //if it`s on the last curve, check only with the previous curve
            if (idx == bentBar.Count - 1)
            {
                var v1 = bc1.EndDirection;
                var v2 = bc2.StartDirection;
                if (!FreeFormCurveUtils.AreVecsAlmostColinear(v1, v2))
                {
                    //if it`s an arc cannot be overlapped with previous curve so remove it
                    removed = false;
                    return true;
                }

                unionType = getUnionType(bc1, bc2);
                if (MergeCurves(bc1, bc2, unionType))
                {
                    //remove only previous curve, the problem that was created was on the last curve
                    bentBar.RemoveAt(idx);
                    return true;
                }
            }

            //check if curve is not on the extreme of the bar and it checks with the previous curve
            if (bc1 != null)
            {
                unionType = getUnionType(bc1, bc2);
                if (FreeFormCurveUtils.AreVecsAlmostColinear(bc1.EndDirection, bc2.StartDirection))
                {
                    if (MergeCurves(bc1, bc2, unionType))
                    {
                        //remove the curve on the current check 
                        bentBar.RemoveAt(idx);
                        return true;
                    }
                }
            }

            //check if curve is not on the extreme of the bar and it checks with the next curve
            if (bc3 != null)
            {
                //check only if vectors are almost colinear
                unionType = getUnionType(bc2, bc3);
                if (FreeFormCurveUtils.AreVecsAlmostColinear(bc2.EndDirection, bc3.StartDirection))
                {
                    if (MergeCurves(bc2, bc3, unionType))
                    {
                        //remove next curve
                        bentBar.RemoveAt(idx + 1);
                        return true;
                    }
                }
            }

            //check curve between 2 other curves, it either merged with one of them or removed
            if (bc1 != null && bc3 != null)
            {
                //union type to see what we can do with the 2 curves
                unionType = getUnionType(bc1, bc3);
                // Bridging bc1 straight to bc3 leaves the middle curve redundant.
                if (MergeCurves(bc1, bc3, unionType))
                {
                    //remove the curve that is in the middle
                    bentBar.RemoveAt(idx);
                    return true;
                }
            }

            return false;
        }

        private static bool MergeCurves(BentCurve bc1, BentCurve bc2, CurveUnionType unionType)
        {
            // Only end-to-start contact counts here, so MergeCurves relies on the curves being
            // ordered along the bar.
            var toleranceEndPointsMatch = bc1.OriginalCurve.GetEndPoint(1).IsAlmostEqualTo(bc2.OriginalCurve.GetEndPoint(0));
            var closestPointBetweenCurves = getClosestPointBetweenCurves(bc1, bc2);
            switch (unionType)
            {
                case CurveUnionType.LineLine:
                    //if line line end point of first curve and start point of second curve match, just change the first CURVE`s end point to the second curve`s end point
                    if (toleranceEndPointsMatch)
                    {
                        // Matching ends on collinear lines collapse into a single line, and bc2
                        // becomes redundant; the caller removes it.
                        bc1.OriginalCurve = Line.CreateBound(bc1.OriginalCurve.GetEndPoint(0), bc2.OriginalCurve.GetEndPoint(1));
                        return true;
                    }

                    //try to see if the 2 lines intercept and change curves accordingly
                    if (closestPointBetweenCurves != null)
                    {
                        bc1.OriginalCurve = Line.CreateBound(bc1.OriginalCurve.GetEndPoint(0), closestPointBetweenCurves);
                        bc2.OriginalCurve = Line.CreateBound(closestPointBetweenCurves, bc2.OriginalCurve.GetEndPoint(1));
                        return true;
                    }
                    return false;

                case CurveUnionType.LineArc:
                    //In this case the curves are colinear but translated, there it the same in how the arc is created
                    if (toleranceEndPointsMatch)
                    {
                        return false;
                    }

                    //try to see if the tangent intersection is available
                    if (closestPointBetweenCurves != null)
                    {
                        var secondCurveSamplePoint = bc2.OriginalCurve.Evaluate(0.5, true);
                        // The arc's interior point is the old midpoint, shifted by half of the
                        // distance its start moves, so the arc follows its endpoint.
                        var midpoint = FreeFormCurveUtils.OffsetPoint(secondCurveSamplePoint, (closestPointBetweenCurves - bc2.OriginalCurve.GetEndPoint(0)).Normalize(),
                            Math.Abs(closestPointBetweenCurves.DistanceTo(bc2.OriginalCurve.GetEndPoint(0)) / 2));
                        bc1.OriginalCurve = Line.CreateBound(bc1.OriginalCurve.GetEndPoint(0), closestPointBetweenCurves);
                        bc2.OriginalCurve = Arc.Create(closestPointBetweenCurves, bc2.OriginalCurve.GetEndPoint(1), midpoint);
                        return true;
                    }
                    return false;

                case CurveUnionType.ArcLine:
                    //In this case the curves are colinear but translated, there it the same in how the arc is created
                    if (toleranceEndPointsMatch)
                    {
                        return false;
                    }

                    if (closestPointBetweenCurves != null)
                    {
                        var firstCurveSamplePoint = bc1.OriginalCurve.Evaluate(0.5, true);
                        var midpoint = FreeFormCurveUtils.OffsetPoint(firstCurveSamplePoint, (closestPointBetweenCurves - bc1.OriginalCurve.GetEndPoint(1)).Normalize(),
                            Math.Abs(closestPointBetweenCurves.DistanceTo(bc1.OriginalCurve.GetEndPoint(1)) / 2));
                        bc1.OriginalCurve = Arc.Create(bc1.OriginalCurve.GetEndPoint(0), closestPointBetweenCurves, midpoint);
                        bc2.OriginalCurve = Line.CreateBound(closestPointBetweenCurves, bc2.OriginalCurve.GetEndPoint(1));
                        return true;
                    }
                    return false;

                case CurveUnionType.ArcArc:
                    //if the arc are tangents to each other we can move the middle point to make the first 
                    //curve into a semicircle and extend it with the second arc
                    if (toleranceEndPointsMatch)
                    {
                        // The third point passed to Arc.Create is a point on the arc, not its
                        // centre. Here it is the average of the two arcs' midpoints.
                        var centerPoint = (bc1.OriginalCurve.Evaluate(0.5, true) + bc2.OriginalCurve.Evaluate(0.5, true)) / 2;
                        bc1.OriginalCurve = Arc.Create(bc1.OriginalCurve.GetEndPoint(0), bc2.OriginalCurve.GetEndPoint(1), centerPoint);
                        return true;
                    }
                    //if the 2 arcs radicals are interject with each other extend the curves to create a new clean arc
                    if (closestPointBetweenCurves != null)
                    {
                        var firstCurveMidPoint = bc1.OriginalCurve.Evaluate(0.5, true);
                        var firstCurveCenterPoint = FreeFormCurveUtils.OffsetPoint(firstCurveMidPoint, (closestPointBetweenCurves - bc1.OriginalCurve.GetEndPoint(1)).Normalize(),
                            Math.Abs(bc1.OriginalCurve.GetEndPoint(1).DistanceTo(closestPointBetweenCurves) / 2));

                        var secondCurveMidPoint = bc2.OriginalCurve.Evaluate(0.5, true);
                        var secondCurveCenterPoint = FreeFormCurveUtils.OffsetPoint(secondCurveMidPoint, (closestPointBetweenCurves - bc2.OriginalCurve.GetEndPoint(0)).Normalize(),
                            Math.Abs(bc2.OriginalCurve.GetEndPoint(0).DistanceTo(closestPointBetweenCurves) / 2));

                        bc1.OriginalCurve = Arc.Create(bc1.OriginalCurve.GetEndPoint(0), closestPointBetweenCurves, 
                            firstCurveCenterPoint);
                        bc2.OriginalCurve = Arc.Create(closestPointBetweenCurves, bc2.OriginalCurve.GetEndPoint(1), 
                            secondCurveCenterPoint);
                        return true;
                    }
                    return false;
                case CurveUnionType.Else:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Get the union type for 2 curves, the types of curves can be Line, arc, or else the 
        /// lets other to decide how the curve should be treated
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        private static CurveUnionType getUnionType(BentCurve c1, BentCurve c2)
        {
            if(c1 == null || c2 == null) { return CurveUnionType.Else; }
            if (c1.CurveType == CurveType.Else || (c2 != null && c2.CurveType == CurveType.Else))
            {
                return CurveUnionType.Else;
            }

            // The name is built from the two types, for example Line + Arc gives "LineArc", so
            // every pair of non-Else CurveType values must exist in CurveUnionType or Parse
            // throws.
            return (CurveUnionType)(Enum.Parse(typeof(CurveUnionType), c1.CurveType + c2.CurveType.ToString()));
        }

        public static XYZ findHookAlongBar(IList<Curve> bar, IList<FreeFormFace> faces, int iEnd,
        double hostOffset, out XYZ faceNormal)
        {
            faceNormal = null;
            var hostOffsetAbs = Math.Abs(hostOffset);
            var distAlongBar = double.MaxValue;
            // Raw parameter iEnd (0 or 1) with normalized = true gives the tangent at the bar end
            // being searched.
            var barDir = bar[iEnd == 0 ? 0 : bar.Count - 1].ComputeDerivatives(iEnd, true).BasisX.Normalize();
            var cachedCurves = new List<IList<Curve>>();
            foreach (var face in faces)
            {
                cachedCurves.Add(face.GetAllCurvesFromFreeFormFace());
            }

            var firstIdx = iEnd == 0 ? 0 : bar.Count - 1;
            // The bar is walked from the chosen end inward, and the search stops at the first
            // curve that yields a hook direction.
            for (var i = firstIdx; i >= 0 && i <= bar.Count - 1; i = iEnd == 0 ? i + 1 : i - 1)
            {
                var curve = bar[i];
                XYZ ptOnCrv = null;
                for (var j = 0; j < faces.Count; ++j)
                {
                    FreeFormFace face = faces[j];
                    var curves = cachedCurves[j];
                    if (curves == null || curves.Count <= 0)
                    {
                        continue;
                    }

                    foreach (var c in curves)
                    {
                        IList<ClosestPointsPairBetweenTwoCurves> clsPts = new List<ClosestPointsPairBetweenTwoCurves>();
                        try
                        {
                            // Exceptions are swallowed, so a failing curve pair simply yields no
                            // candidates.
                            curve.ComputeClosestPoints(c, true, true, false, ref clsPts);
                        }
                        catch
                        {
                        }

                        if (clsPts == null)
                        {
                            continue;
                        }

                        foreach (var cp in clsPts)
                        {
                            // Pairs farther than the host offset are skipped. A distance within
                            // 0.01 of the offset is also accepted.
                            if (!DoubleUtils.AreEqual(cp.Distance, hostOffsetAbs, 0.01) && !(cp.Distance < hostOffsetAbs))
                            {
                                continue;
                            }

                            var dist = distanceAlongSuccesiveCurvesBetweenPoints(bar, cp.XYZPointOnFirstCurve, i, iEnd);
                            if (!(dist < distAlongBar))
                            {
                                continue;
                            }

                            distAlongBar = dist;
                            if (face.ProjectPointOnSurface(cp.XYZPointOnSecondCurve, out faceNormal) != null)
                            {
                                // The normal is flipped before the hook direction is taken as
                                // normal × bar direction.
                                faceNormal = faceNormal.Negate();
                                ptOnCrv = faceNormal.CrossProduct(barDir);
                            }
                        }
                    }
                }

                if (ptOnCrv != null)
                {
                    return ptOnCrv;
                }
            }

            return null;
        }

        public static List<XYZ> ExtractSamplePoints(this Curve curve)
        {
            var tol = DebugModes.GetSamplePointsTolerance();
            return CurveUtils.OptimizedTessellate(curve, tol);
        }

        /// <summary>
        /// Compute optimized tessellate points based on a given tolerance
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="tol"></param>
        /// <returns></returns>
        public static List<XYZ> OptimizedTessellate(this Curve curve, double tol)
        {
            if (curve == null)
            {
                return null;
            }
            // Non-Hermite curves use the API tessellation, and tol is ignored for them.
            if (curve as HermiteSpline == null)
            {
                return curve.Tessellate().ToList();
            }

            var tessellatedCurve = new List<XYZ>();
            var hermiteSplineParameters = (curve as HermiteSpline).Parameters;
            var i = 0;
            tessellatedCurve.Add((curve.GetEndPoint(0)));
            // Each span between consecutive Hermite parameters is refined separately. Each portion
            // adds only its end points, because the start is already in the list.
            for (; i < hermiteSplineParameters.Size - 1; i++)
            {
                tessellatedCurve.AddRange(CurveUtils.getSamplePointsOnPortion(curve, hermiteSplineParameters[i],
                    hermiteSplineParameters[i + 1], tol));
            }
            return tessellatedCurve;
        }

        /// <summary>
        /// Method to compute sample points for portion of curve in order to create the tessellate method
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="tol"></param>
        /// <returns></returns>
        public static List<XYZ> getSamplePointsOnPortion(Curve curve, double start, double end, double tol)
        {
            var pts = new List<XYZ>();
            double params3 = (start + end) / 2;
            var point1 = curve.Evaluate(end, false);
            var deriv1 = curve.ComputeDerivatives(start, false);
            var deriv2 = curve.ComputeDerivatives(end, false);
            var deriv3 = curve.ComputeDerivatives(params3, false);
            double dotprod1 = deriv1.BasisX.Normalize().DotProduct(deriv3.BasisX.Normalize());
            double dotprod2 = deriv3.BasisX.Normalize().DotProduct(deriv2.BasisX.Normalize());
            // A portion is accepted as flat when tangent turning matches on both halves within tol
            // and either the second derivatives point the same way or the portion is nearly straight.
            // Otherwise it is split at its midpoint recursively, with no depth limit.
            if (DoubleUtils.AreEqual(dotprod1, dotprod2, tol) &&
                (Math.Sign(deriv1.BasisY.Normalize().DotProduct(deriv2.BasisY.Normalize())) == 1 ||
                 DoubleUtils.AreEqual(dotprod1, 1, tol)))
            {
                pts.Add(point1);
            }
            else
            {
                pts.AddRange(CurveUtils.getSamplePointsOnPortion(curve, start, params3, tol));
                pts.AddRange(CurveUtils.getSamplePointsOnPortion(curve, params3, end, tol));
            }

            return pts;
        }
        public static bool IsTheSameAs(this Curve curve, Curve otherCurve)
        {
            // Midpoints are compared first, so curves that share their ends but differ in shape
            // are rejected; the ends are then accepted in either orientation.
            var midPoint1 = curve.Evaluate(0.5, true);
            var midPoint2 = otherCurve.Evaluate(0.5, true);
            if (!midPoint1.IsAlmostEqualTo(midPoint2))
            {
                return false;
            }
            var curve1StartPoint = curve.GetEndPoint(0);
            var curve2StartPoint = otherCurve.GetEndPoint(0);
            var curve1EndPoint = curve.GetEndPoint(1);
            var curve2EndPoint = otherCurve.GetEndPoint(1);

            if ((curve1StartPoint.IsAlmostEqualTo(curve2StartPoint) && curve1EndPoint.IsAlmostEqualTo(curve2EndPoint)) ||
                (curve1StartPoint.IsAlmostEqualTo(curve2EndPoint) && curve1EndPoint.IsAlmostEqualTo(curve2StartPoint)))
            {
                return true;
            }

            return false;
        }
    }
}

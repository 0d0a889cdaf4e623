/*
 * Offsets a chain of face-to-face intersection curves so that each new curve lies FirstOffset from
 * the first face and SecondOffset from the second, and returns copies of the IntersectionInfo
 * items holding the new CurveTrf. Generate splits each curve with getOffsetablePortions and builds
 * one spline per portion in GetOffsetCurve. GetOffsetCurve moves each sample point with
 * getOffsetedPoint, which starts from BasicManifoldPointOffset and refines the result with
 * ImprovedManifoldPointOffset. Getting these results in order matters: neighbouring results are
 * trimmed to a shared point found by getCrossPoint and applied by adjustCurve.
 * removeInvalidCurveLoopsImproved then cuts out loops where a later curve runs back onto an
 * earlier one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FreeFormRebar.Properties;

namespace FreeFormRebar
{
    /// <summary>
    /// The constructor sets the list and the two offsets, and they are only read after that.
    /// Generate can therefore be called more than once on one instance and works from the same
    /// input each time.
    /// </summary>
    public class CurveOffset
    {
        /// <summary>
        /// Generate treats this list as an ordered chain, with item i adjacent to item i+1. The
        /// first and last items count as adjacent too when the first curve starts where the last
        /// one ends.
        /// </summary>
        private List<IntersectionInfo> Intersections { get; set; }
        /// <summary>
        /// A signed distance from FirstFace. Its sign flips the face normal through
        /// switchDirIfNegativeValue, and its absolute value is the distance that the point is
        /// moved.
        /// </summary>
        private double FirstOffset { get; set; }
        /// <summary>
        /// A signed distance from SecondFace, used the same way as FirstOffset.
        /// </summary>
        private double SecondOffset { get; set; }

        /// <summary>
        /// No argument is checked here; Generate handles a null or empty list by returning null.
        /// </summary>
        public CurveOffset(List<IntersectionInfo> intersections, double firstOffset, double secondOffset)
        {
            Intersections = intersections;
            FirstOffset = firstOffset;
            SecondOffset = secondOffset;
        }
        /// <summary>
        /// Builds the offset spline for one portion of an intersection curve by offsetting its
        /// sample points one by one. isFirstPortion and isLastPortion pull the first and last
        /// samples slightly inside the curve, at normalized parameters 0.000001 and 0.999999.
        /// invalidOffset is set and null is returned as soon as one sample's invalid flag from
        /// getOffsetedPoint differs from the first sample's flag.
        /// </summary>
        private Curve GetOffsetCurve(IntersectionInfo curveToOffset, Curve offsetableCurveTrf, bool isFirstPortion, bool isLastPortion, out bool invalidOffset)
        {
            invalidOffset = false;
            HermiteSpline newCurve = null;
            if (curveToOffset == null || offsetableCurveTrf == null)
                return null;

            // Picks the sample points. A line lying on a non-planar face gets 10 extra points so
            // that the offset can follow the surface. A HermiteSpline uses its control points, and
            // any other curve, plain lines included, uses Tessellate.
            IList<XYZ> oCurveSamplePoints = new List<XYZ>();
            Line oReferenceLine = offsetableCurveTrf as Line;
            if (oReferenceLine != null
                && (curveToOffset.FirstFace.isPlanarFace() == false || curveToOffset.SecondFace.isPlanarFace() == false))
                oCurveSamplePoints = CurveUtils.getExtraPointsOnCurve(offsetableCurveTrf, 10, true);
            else
            {
                // With control points as samples, the offset spline gets one point for each
                // control point of the source spline.
                HermiteSpline spline = offsetableCurveTrf as HermiteSpline;
                if (spline != null)
                    oCurveSamplePoints = spline.ControlPoints;
				else
                    oCurveSamplePoints = offsetableCurveTrf.Tessellate();

			}

            List<XYZ> newPointsList = new List<XYZ>();
            if (oCurveSamplePoints.Count > 0)
            {
                // Holds the invalid state of sample 0. Every later sample must match it, so a
                // portion that is partly valid and partly invalid aborts Generate with the
                // partially-tangent message.
                bool bFirstPointOffsetDistance = false;
                for (int i = 0; i < oCurveSamplePoints.Count; i++)
                {
                    bool bPointsAreClose = false;
                    XYZ oPointOnOriginalCurveTrf = oCurveSamplePoints[i];

                    // adjust first point
                    if (isFirstPortion && i == 0)
                        oPointOnOriginalCurveTrf = offsetableCurveTrf.Evaluate(0.000001, true);
                    // adjust last point
                    if (isLastPortion && i == oCurveSamplePoints.Count - 1)
                        oPointOnOriginalCurveTrf = offsetableCurveTrf.Evaluate(0.999999, true);

                    // The adjusted end point is what gets offset. The direction check further down
                    // still measures from the unadjusted sample oCurveSamplePoints[i].
                    XYZ newPoint = getOffsetedPoint(oPointOnOriginalCurveTrf, curveToOffset, out bPointsAreClose);

                    // record whether the first point has an invalid offset
                    if (i == 0 && bPointsAreClose)
                        bFirstPointOffsetDistance = true;

                    // if validity differs from the first point, return invalid offset
                    if (bPointsAreClose != bFirstPointOffsetDistance)
                    {
                        invalidOffset = true;
                        return null;
                    }   

                    // A point that could not be offset is dropped without aborting, and the spline
                    // is built from the points that remain.
                    if (newPoint == null)
                        continue;
                    // Offset points from a line are all kept; points from a curved portion pass
                    // through the curvature filter below.
                    if (oReferenceLine != null)
                        newPointsList.Add(newPoint);
                    else
                    {
                        // Vector from the original sample to its offset position. It is compared
                        // below with the second-derivative direction, which points toward the
                        // center of curvature.
                        XYZ dirOfNormalFromOriginalToNew = (newPoint - oCurveSamplePoints[i]);
                        // Projects the offset point back onto the source curve, so that the
                        // derivatives are taken at the parameter nearest to it.
                        IntersectionResult projection = offsetableCurveTrf.Project(newPoint);
                        if (projection != null)
                        {
                            Transform derivative = offsetableCurveTrf.ComputeDerivatives(projection.Parameter, false);
                            if (derivative != null && derivative.BasisX != null && !derivative.BasisX.IsZeroLength())
                            {
                                if (derivative.BasisY != null && !derivative.BasisY.IsZeroLength())
                                {
                                    // getCurvatureRadius returns double.MaxValue for a zero
                                    // curvature term, so in that case every point passes the test.
                                    double curvatureRadius = getCurvatureRadius(derivative.BasisX, derivative.BasisY);
                                    // A point is kept only if it moved toward the center of
                                    // curvature by less than the radius. With radius 2, a move of
                                    // 3 toward the center fails (3 < 2 is false) and the point is
                                    // dropped, because it would lie past the center. A move away
                                    // from the center gives a negative dot product and is always
                                    // kept.
                                    if (dirOfNormalFromOriginalToNew.DotProduct(derivative.BasisY.Normalize()) < Math.Abs(curvatureRadius))

                                        newPointsList.Add(newPoint);
                                }
                                else
                                {
                                    // in this case the curve is a segment, and we don't care about the direction of perpendicular
                                    // as it is always the same between start and end.
                                    newPointsList.Add(newPoint);
                                }
                            }
                        }
                    }
                }
                // The spline goes through the surviving points in sample order.
                newCurve = FreeFormCurveUtils.CreateSpline(newPointsList.ToList());
            }
            return newCurve;
        }

        // OffsetedCurves generation
        public List<IntersectionInfo> Generate(out string errorMessage)
        {
            // errorMessage is only set for the partially-tangent case. A null return with an empty
            // message means there was nothing to offset or nothing could be produced.
            errorMessage = "";
            if (Intersections == null || Intersections.Count == 0)
            {
                return null;
            }

            // True when the chain is closed, that is, the first curve starts where the last curve
            // ends. The last result is then also trimmed against the first result.
            bool bCheckIntersectionExtremes = Intersections[0].CurveTrf.GetEndPoint(0).IsAlmostEqualTo(Intersections[Intersections.Count - 1].CurveTrf.GetEndPoint(1));

            List<IntersectionInfo> newOffsetedCurves = new List<IntersectionInfo>();

            // With both offsets zero, or with offsetting switched off in DebugModes, the input
            // list object itself is returned, not copies.
            if ((DoubleUtils.IsZero(FirstOffset) && DoubleUtils.IsZero(SecondOffset)) || DebugModes.isOffsetEnabled() == false)
            {
                return Intersections;
            }

            for (int i = 0; i < Intersections.Count; i++)
            {
                // Null here, which happens for a missing curve or a curve with no usable samples,
                // skips the intersection without affecting the others.
                List<Curve> offsetablePortions = getOffsetablePortions(Intersections[i]);

                if (offsetablePortions != null && offsetablePortions.Count > 0)
                {
                    for (int j = 0; j < offsetablePortions.Count; j++)
                    {
                        // Each portion gets its own copy, so setting CurveTrf leaves the input
                        // curve, which the next portion is offset against, unchanged.
                        IntersectionInfo offsetedCurveTrf = new IntersectionInfo(Intersections[i]);
                        
                        bool bInvalidOffset = false;
                        // The first portion and the last portion of each intersection get their
                        // outer sample points moved slightly inward.
                        offsetedCurveTrf.CurveTrf = GetOffsetCurve(Intersections[i], offsetablePortions[j], j == 0, j == offsetablePortions.Count - 1, out bInvalidOffset);
                        
                        // A single invalid portion discards everything produced so far.
                        if (bInvalidOffset)
                        {
                            errorMessage = Resources.string_faces_partilay_tangent;
                            return null;
                        }    

                        // Portions whose offset spline could not be built are left out of the
                        // chain.
                        if (offsetedCurveTrf == null || offsetedCurveTrf.CurveTrf == null)
                            continue;

                        // Joins the new curve to the previous result. Both curves are trimmed or
                        // extended to the point where they cross, so the chain stays continuous.
                        if (newOffsetedCurves.Count > 0)
                        {
                            IntersectionInfo prevoiusOffsetedCurveTrf = newOffsetedCurves[newOffsetedCurves.Count - 1];

                            XYZ prevStart = prevoiusOffsetedCurveTrf.CurveTrf.GetEndPoint(0);
                            XYZ prevEnd = prevoiusOffsetedCurveTrf.CurveTrf.GetEndPoint(1);
                            XYZ currentStart = offsetedCurveTrf.CurveTrf.GetEndPoint(0);
                            XYZ currentEnd = offsetedCurveTrf.CurveTrf.GetEndPoint(1);

                            // These end points are read before any trimming, and the closing check
                            // below uses the same untrimmed currentStart and currentEnd.
                            XYZ crossPoint = getCrossPoint(prevoiusOffsetedCurveTrf.CurveTrf, offsetedCurveTrf.CurveTrf,
                                                           prevStart, prevEnd, currentStart, currentEnd);
                            if (crossPoint != null)
                            {
                                // The current curve is adjusted at its start and the previous
                                // curve at its end.
                                offsetedCurveTrf.CurveTrf = adjustCurve(offsetedCurveTrf.CurveTrf, crossPoint, false);
                                // When the previous curve cannot be rebuilt it is removed, and the
                                // new curve then follows whatever came before it.
                                Curve adjustedCurve = adjustCurve(prevoiusOffsetedCurveTrf.CurveTrf, crossPoint, true);
                                if (adjustedCurve != null)
                                {
                                    prevoiusOffsetedCurveTrf.CurveTrf = adjustedCurve;
                                    newOffsetedCurves[newOffsetedCurves.Count - 1] = prevoiusOffsetedCurveTrf;
                                }
                                else
                                    newOffsetedCurves.RemoveAt(newOffsetedCurves.Count - 1);

                            }
                            if (Intersections.Count >= 2)
                            {
                                // Runs only for a closed chain, on the last portion of the last
                                // intersection. It trims this curve's end and the first result's
                                // start to their shared point.
                                if (bCheckIntersectionExtremes && i == Intersections.Count - 1 && j == offsetablePortions.Count - 1)
                                {
                                    XYZ currentCrossPoint = getCrossPoint(offsetedCurveTrf.CurveTrf, newOffsetedCurves[0].CurveTrf,
                                                                          currentStart, currentEnd, newOffsetedCurves[0].CurveTrf.GetEndPoint(0), newOffsetedCurves[0].CurveTrf.GetEndPoint(1));
                                    if (currentCrossPoint != null)
                                    {
                                        offsetedCurveTrf.CurveTrf = adjustCurve(offsetedCurveTrf.CurveTrf, currentCrossPoint, true);

                                        Curve adjustedCurve = adjustCurve(newOffsetedCurves[0].CurveTrf, currentCrossPoint, false);

                                        // If the first result cannot be rebuilt it is removed, and
                                        // the chain then starts at the next result.
                                        if (adjustedCurve != null)
                                            newOffsetedCurves[0].CurveTrf = adjustedCurve;
                                        else
                                            newOffsetedCurves.RemoveAt(0);
                                    }
                                }
                            }
                        }
                        if (offsetedCurveTrf != null)
                        {
                            if (offsetedCurveTrf.CurveTrf != null)
                            {
                                newOffsetedCurves.Add(offsetedCurveTrf);
                            }
                        }
                    }
                }
            }
            if (newOffsetedCurves.Count > 0)
            {
                // Loop removal needs at least two curves, because it compares pairs.
                if (newOffsetedCurves.Count > 1)
                {
                    newOffsetedCurves = removeInvalidCurveLoopsImproved(newOffsetedCurves);
                }
                return newOffsetedCurves;
            }
            return null;
        }

        /// <summary>
        /// Finds the point that is |FirstOffset| from the first face and |SecondOffset| from the
        /// second, in three stages. First it takes the estimate from BasicManifoldPointOffset. If
        /// the intersection tangent at that estimate differs from the tangent at pointTrf, it
        /// halves the offsets again and again until the estimate projects back onto pointTrf. Last,
        /// it runs ImprovedManifoldPointOffset up to 51 times until the two face distances match.
        /// invalidOffset comes only from the first estimate.
        /// </summary>
        private XYZ getOffsetedPoint(XYZ pointTrf, IntersectionInfo intersection, out bool invalidOffset)
        {
            invalidOffset = false;
            XYZ firstOffsetPointTrf = null;
            XYZ secondOffsetPointTrf = null;
            bool onBothFacesExtents = false;
            XYZ tempPoint = BasicManifoldPointOffset(pointTrf, intersection, out firstOffsetPointTrf, out secondOffsetPointTrf, out invalidOffset, out onBothFacesExtents);

            if (tempPoint == null)
                return null;
            // When tempPoint is not null, both offset points have been set, so this comparison is
            // safe to make. Invalid offsets, corners on the extents of both faces and coinciding
            // offset points keep the first estimate unrefined.
            if (invalidOffset || onBothFacesExtents || firstOffsetPointTrf.IsAlmostEqualTo(secondOffsetPointTrf))
                return tempPoint;

            // check if the approximation to intersection is accurate
            XYZ firstTanProj = null;
            IntersectionResult ptsProjOnIntersection = intersection.CurveTrf.Project(pointTrf);
            if (ptsProjOnIntersection != null)
            {
                Transform firstOffsetderivative = intersection.CurveTrf.ComputeDerivatives(ptsProjOnIntersection.Parameter, false);
                if (firstOffsetderivative != null && firstOffsetderivative.BasisX != null && !firstOffsetderivative.BasisX.IsZeroLength())
                    firstTanProj = firstOffsetderivative.BasisX;
            }

            XYZ secondTanProj = null;
            IntersectionResult newProj = intersection.CurveTrf.Project(tempPoint);
            if (newProj != null)
            {
                Transform secondOffsetderivative = intersection.CurveTrf.ComputeDerivatives(newProj.Parameter, false);
                if (secondOffsetderivative != null && secondOffsetderivative.BasisX != null && !secondOffsetderivative.BasisX.IsZeroLength())
                    secondTanProj = secondOffsetderivative.BasisX;
            }

            // The dot product of the two unit tangents falls below the threshold when the
            // estimate's projection has slid to a part of the intersection curve that bends away
            // from pointTrf.
            if (firstTanProj != null && secondTanProj != null && firstTanProj.Normalize().DotProduct(secondTanProj.Normalize()) < DoubleUtils.PositiveCosine())
            {
                // Each pass divides both offsets by the next power of two: 2, then 4, then 8. A
                // pass that returns null ends the whole method with null.
                double divider = 2.0;
                //Approximate until we are very close to intersection
                while (pointTrf.IsAlmostEqualTo(intersection.CurveTrf.Project(tempPoint).XYZPoint) == false)
                {
                    bool exitWithNull;
                    tempPoint = BasicManifoldPointOffset(pointTrf, intersection, out firstOffsetPointTrf, out secondOffsetPointTrf, out exitWithNull, out onBothFacesExtents, divider);
                    if (tempPoint == null)
                        return null;
                    divider *= 2.0;
                }
            }

            // oldPoint and beforeOldPoint keep the last two results, so the loop can tell
            // convergence apart from oscillation.
            XYZ oldPoint = new XYZ(tempPoint.X, tempPoint.Y, tempPoint.Z);
            XYZ beforeOldPoint = null;
            int counter = 0;
            while (tempPoint != null)
            {
                // counter runs from 0 to 50 before this check fails, so there are at most 51
                // refinement steps before null is returned.
                if (counter > 50)
                {
                    return null;
                }
                double distanceToFirstTargetInfo = double.MaxValue;
                double distanceToSecondTargetInfo = double.MaxValue;

                tempPoint = ImprovedManifoldPointOffset(tempPoint, intersection, out firstOffsetPointTrf, out secondOffsetPointTrf, out distanceToFirstTargetInfo, out distanceToSecondTargetInfo);

                if (tempPoint == null)
                    return null;

                // The distances from the two faces are compared with the absolute offsets, because
                // each face's OffsetPoint receives the signed value.
                if (DoubleUtils.AreEqual(distanceToSecondTargetInfo, Math.Abs(SecondOffset), DoubleUtils.OffsetTolerance()) &&
                    DoubleUtils.AreEqual(distanceToFirstTargetInfo, Math.Abs(FirstOffset), DoubleUtils.OffsetTolerance()))
                    return tempPoint;

                // A step that does not move the point counts as converged, even if the distances
                // are still outside tolerance. This also covers ImprovedManifoldPointOffset
                // returning pointTrf unchanged.
                if (oldPoint.IsAlmostEqualTo(tempPoint))
                    return tempPoint;
                // Landing back on the point from two steps earlier means the steps swing between
                // two points, so the method gives up.
                if (beforeOldPoint != null && beforeOldPoint.IsAlmostEqualTo(tempPoint))
                    return null;

                beforeOldPoint = new XYZ(oldPoint.X, oldPoint.Y, oldPoint.Z);
                oldPoint = new XYZ(tempPoint.X, tempPoint.Y, tempPoint.Z);

                counter++;
            }

            return oldPoint;
        }

        /// <summary>
        /// Returns true when the face reports an edge through the point. interiorDir is then the
        /// face normal crossed with the edge tangent, normalized, which gives a direction in the
        /// face's tangent plane perpendicular to the edge. A null point returns false with
        /// interiorDir null.
        /// </summary>
        private bool isPointOnEdge(FreeFormFace face, XYZ point, out XYZ interiorDir)
        {
            interiorDir = null;
            if (point == null)
                return false;

            XYZ facesNormal = face.GetNormalForPoint(point);

            XYZ projectedTangent = null;
            Edge edge = face.GetEdgeContainingPoint(point, out projectedTangent);
            if (edge != null)
            {
                interiorDir = facesNormal.CrossProduct(projectedTangent).Normalize();
                return true;
            }

            return false;
        }
        /// <summary>
        /// First-order estimate of the offset point. It offsets pointTrf along each face normal,
        /// flipped for negative offsets, and intersects the two lines lying in the faces' offset
        /// planes perpendicular to the intersection direction. divider divides both offset distances;
        /// divider = 2 halves them, so 10 and 6 become 5 and 3.
        /// </summary>
        private XYZ BasicManifoldPointOffset(XYZ pointTrf, IntersectionInfo intersection,
                                             out XYZ firstOffsetPointTrf, out XYZ secondOffsetPointTrf,
                                             out bool invalidOffset,
                                             out bool onBothFacesExtents,
                                             double divider = 1.0)
        {
            firstOffsetPointTrf = null;
            secondOffsetPointTrf = null;
            invalidOffset = false;
            onBothFacesExtents = false;
            // Both projections must succeed, otherwise the method returns null before any offset
            // point is set.
            XYZ firstProjectedPointTrf = intersection.FirstFace.ProjectPointOnFace(pointTrf);
            if (firstProjectedPointTrf == null)
                return null;
            XYZ secondProjectedPointTrf = intersection.SecondFace.ProjectPointOnFace(pointTrf);
            if (secondProjectedPointTrf == null)
                return null;

            XYZ firstFacesNormal = intersection.FirstFace.GetNormalForPoint(pointTrf);
            if (firstFacesNormal == null)
                return null;
            firstOffsetPointTrf = FreeFormCurveUtils.OffsetPoint(pointTrf, firstFacesNormal.switchDirIfNegativeValue(FirstOffset),
                                                                 Math.Abs(FirstOffset / divider));

            XYZ secondFacesNormal = intersection.SecondFace.GetNormalForPoint(pointTrf);
            if (secondFacesNormal == null)
                return null;
            secondOffsetPointTrf = FreeFormCurveUtils.OffsetPoint(pointTrf, secondFacesNormal.switchDirIfNegativeValue(SecondOffset),
                                                                  Math.Abs(SecondOffset / divider));

            // Compares the two signed normals, that is, the directions in which the two offsets
            // actually move the point.
            double DotProduct = firstFacesNormal.switchDirIfNegativeValue(FirstOffset).DotProduct(secondFacesNormal.switchDirIfNegativeValue(SecondOffset));

            // The offset is invalid when the normals are parallel and the offsets differ, because
            // two parallel planes at different distances never meet. It is also invalid when the
            // normals are antiparallel. Parallel normals with equal offsets, such as 10 and 10,
            // put both offset points at pointTrf + 10n, and the coincidence check below returns
            // that shared point.
            invalidOffset = (DoubleUtils.AreEqual(DotProduct, 1.0, 0.0001) && DoubleUtils.AreEqual(FirstOffset, SecondOffset) == false) ||
                               DoubleUtils.AreEqual(DotProduct, -1.0, 0.0001);

            if (invalidOffset || firstOffsetPointTrf.IsAlmostEqualTo(secondOffsetPointTrf))
                return firstOffsetPointTrf;

            // The direction of the line where the two offset planes meet. Parallel signed normals
            // give a zero vector and the method returns null.
            XYZ intersectionDirectionTrf = firstFacesNormal.switchDirIfNegativeValue(FirstOffset).CrossProduct(secondFacesNormal.switchDirIfNegativeValue(SecondOffset)).Normalize();
            if (intersectionDirectionTrf == null || intersectionDirectionTrf.IsZeroLength())
                return null;

            // Each direction lies in its own offset plane and is perpendicular to that line, so
            // the two lines meet at the offset corner. Example with normals (0,0,1) and (1,0,0),
            // offsets 1 and 2, and the point at the origin: the offset points are (0,0,1) and
            // (2,0,0), the directions (-1,0,0) and (0,0,1), and the result is (2,0,1).
            XYZ orthogonalDir = firstFacesNormal.switchDirIfNegativeValue(FirstOffset).CrossProduct(intersectionDirectionTrf).Normalize();
            XYZ orthogonalSecondDir = secondFacesNormal.switchDirIfNegativeValue(SecondOffset).CrossProduct(intersectionDirectionTrf).Normalize();

            XYZ intersectionPoint = GeomUtils.getIntersectionPoint(firstOffsetPointTrf, orthogonalDir, secondOffsetPointTrf, orthogonalSecondDir);
            if (intersectionPoint != null)
            {
                XYZ firstInteriorDir = null;
                // The flag is only computed when the point lies on an edge of both faces.
                if (isPointOnEdge(intersection.FirstFace, pointTrf, out firstInteriorDir))
                {
                    XYZ secondInteriorDir = null;
                    if (isPointOnEdge(intersection.SecondFace, pointTrf, out secondInteriorDir))
                    {
                        XYZ firstDirFromIntersectionTrf = (intersectionPoint - firstOffsetPointTrf).Normalize();
                        XYZ secondDirFromIntersectionTrf = (intersectionPoint - secondOffsetPointTrf).Normalize();

                        // Parallel normals never count as being on both extents. Otherwise the
                        // flag is set only when both vectors from offset point to corner have a
                        // negative dot product with their face's interiorDir; a zero dot product
                        // gives Math.Sign 0 and does not count.
                        if (DoubleUtils.AreEqual(firstFacesNormal.switchDirIfNegativeValue(FirstOffset).DotProduct(secondFacesNormal.switchDirIfNegativeValue(SecondOffset)), 1.0, 0.0001))
                            onBothFacesExtents = false;
                        else
                            onBothFacesExtents = Math.Sign(firstDirFromIntersectionTrf.DotProduct(firstInteriorDir)) == -1 &&
                                                 Math.Sign(secondDirFromIntersectionTrf.DotProduct(secondInteriorDir)) == -1;
                    }
                }
            }

            return intersectionPoint;
        }

        /// <summary>
        /// One refinement step. Each face's OffsetPoint supplies the projection, the offset point,
        /// the normal, an optional offset direction and a distance, and getOffsetedPoint compares
        /// that distance with the offset. The new point is where the two offset-direction lines
        /// cross. Null is returned if either face fails or if the normals are parallel.
        /// </summary>
        private XYZ ImprovedManifoldPointOffset(XYZ pointTrf, IntersectionInfo intersectionTrf,
                                                            out XYZ firstOffsetPointTrf, out XYZ secondOffsetPointTrf,
                                                            out double distanceToFirstTargetInfo, out double distanceToSecondTargetInfo)

        {
            firstOffsetPointTrf = null;
            secondOffsetPointTrf = null;
            distanceToFirstTargetInfo = double.MaxValue;
            distanceToSecondTargetInfo = double.MaxValue;

            XYZ firstFaceNormalInfo = null;
            XYZ firstOffsetDirInfo = null;
            XYZ secondFaceNormalInfo = null;
            XYZ secondOffsetDirInfo = null;

            XYZ firstProjectedPointInfo = null;
            XYZ secondprojectedPointInfo = null;


            distanceToFirstTargetInfo = double.MaxValue;
            if (FreeFormFaceProjectionStatus.Failed == intersectionTrf.FirstFace.OffsetPoint(pointTrf, FirstOffset, out firstProjectedPointInfo, out firstOffsetPointTrf, out firstFaceNormalInfo, out firstOffsetDirInfo, out distanceToFirstTargetInfo))
                return null;

            distanceToSecondTargetInfo = double.MaxValue;
            if (FreeFormFaceProjectionStatus.Failed == intersectionTrf.SecondFace.OffsetPoint(pointTrf, SecondOffset, out secondprojectedPointInfo, out secondOffsetPointTrf, out secondFaceNormalInfo, out secondOffsetDirInfo, out distanceToSecondTargetInfo))
                return null;

            // Intersection direction of the two faces
            XYZ orthogonalDir = firstFaceNormalInfo.CrossProduct(secondFaceNormalInfo).Normalize();
            if (orthogonalDir == null || orthogonalDir.IsZeroLength())
                return null;

            // When the face gives no offset direction, one is built by crossing the vector from
            // pointTrf to its projection with the signed intersection direction. If pointTrf
            // already lies on the face, a point one unit along the normal stands in for the
            // projection, so the vector is not zero.
            if (firstOffsetDirInfo == null)
            {
                if (firstProjectedPointInfo.IsAlmostEqualTo(pointTrf))
                    firstOffsetDirInfo = ((FreeFormCurveUtils.OffsetPoint(firstProjectedPointInfo, firstFaceNormalInfo, 1) - pointTrf).CrossProduct(orthogonalDir.switchDirIfNegativeValue(FirstOffset))).Normalize();
                else
                    firstOffsetDirInfo = ((firstProjectedPointInfo - pointTrf).CrossProduct(orthogonalDir.switchDirIfNegativeValue(FirstOffset))).Normalize();
            }

            if (secondOffsetDirInfo == null)
            {
                if (secondprojectedPointInfo.IsAlmostEqualTo(pointTrf))
                    secondOffsetDirInfo = ((FreeFormCurveUtils.OffsetPoint(secondprojectedPointInfo, secondFaceNormalInfo, 1) - pointTrf).switchDirIfNegativeValue(SecondOffset).CrossProduct(orthogonalDir.switchDirIfNegativeValue(SecondOffset))).Normalize();
                else
                    secondOffsetDirInfo = ((secondprojectedPointInfo - pointTrf).CrossProduct(orthogonalDir.switchDirIfNegativeValue(SecondOffset))).Normalize();
            }


            XYZ firstReferenceVecForIntersection = firstOffsetPointTrf;

            // A zero offset uses the projection on the face as the reference, so the line runs
            // along the face itself.
            if (DoubleUtils.IsZero(FirstOffset))
                firstReferenceVecForIntersection = firstProjectedPointInfo;

            XYZ secondReferenceVecForIntersection = secondOffsetPointTrf;

            if (DoubleUtils.IsZero(SecondOffset))
                secondReferenceVecForIntersection = secondprojectedPointInfo;


            // Reference points that coincide are returned as pointTrf unchanged, and
            // getOffsetedPoint then takes that as converged.
            if (secondReferenceVecForIntersection.IsAlmostEqualTo(firstReferenceVecForIntersection) == false)
                return GeomUtils.getIntersectionPoint(secondReferenceVecForIntersection, secondOffsetDirInfo, firstReferenceVecForIntersection, firstOffsetDirInfo);
            else
                return pointTrf;
        }

        /// <summary>
        /// Finds where the first curve's end meets the second curve's start. Shared end points are
        /// returned at once. Otherwise the tangent lines at those ends are intersected, and then
        /// tangents are taken again at the projections of the estimate onto each curve for as long
        /// as the gap between the projections shrinks. Any missing tangent or intersection returns
        /// null. bCheckBetweenCurves rejects a point nearer to the first curve's start than its
        /// end, or nearer to the second curve's end than its start.
        /// </summary>
        public static XYZ getCrossPoint(Curve firstOffsetCurve, Curve secondOffsetCurve,
                                        XYZ firstOffsetCurveStart, XYZ firstOffsetCurveEnd,
                                        XYZ secondOffsetCurveStart, XYZ secondOffsetCurveEnd,
                                        bool bCheckBetweenCurves = false)
        {
            // test if curves have common end points
            if (firstOffsetCurveEnd.IsAlmostEqualTo(secondOffsetCurveEnd) || firstOffsetCurveEnd.IsAlmostEqualTo(secondOffsetCurveStart))
                return firstOffsetCurveEnd;
            // End matches are tested before start matches, so a curve pair sharing both gets the
            // first curve's end.
            if (firstOffsetCurveStart.IsAlmostEqualTo(secondOffsetCurveStart) || firstOffsetCurveStart.IsAlmostEqualTo(secondOffsetCurveEnd))
                return firstOffsetCurveStart;

            int index = 0;
            XYZ intersectionPointTrf = null;
            double delta = double.MaxValue;
            while (true)
            {
                XYZ firstCurveTangentAtEnd = null;
                XYZ firstCurvePointAtEnd = null;
                XYZ secondCurveTangentAtEnd = null;
                XYZ secondCurvePointAtEnd = null;

                if (index == 0)
                {
                    CurveUtils.getCurveTangentAtPoint(firstOffsetCurve, firstOffsetCurveEnd, out firstCurveTangentAtEnd, out firstCurvePointAtEnd);

                    // check tangent  for second curve
                    CurveUtils.getCurveTangentAtPoint(secondOffsetCurve, secondOffsetCurveStart, out secondCurveTangentAtEnd, out secondCurvePointAtEnd);
                }
                else
                {
                    CurveUtils.getCurveTangentAtPoint(firstOffsetCurve, intersectionPointTrf, out firstCurveTangentAtEnd, out firstCurvePointAtEnd);
                    CurveUtils.getCurveTangentAtPoint(secondOffsetCurve, intersectionPointTrf, out secondCurveTangentAtEnd, out secondCurvePointAtEnd);
                }


                if (firstCurveTangentAtEnd == null || firstCurvePointAtEnd == null || secondCurveTangentAtEnd == null || secondCurvePointAtEnd == null)
                    return null;

                // getCurveTangentAtPoint gives the projected point first, so the *TangentAtEnd
                // variables hold the points and the *PointAtEnd variables the tangents.
                intersectionPointTrf = GeomUtils.getIntersectionPoint(firstCurveTangentAtEnd, firstCurvePointAtEnd, secondCurveTangentAtEnd, secondCurvePointAtEnd);
                if (intersectionPointTrf == null)
                    return null;

                // On the first pass, the tangent-line crossing is accepted if it projects to an
                // end point of each curve. This happens, for example, when both curves are
                // straight near their ends.
                if (index == 0)
                {
                    IntersectionResult projectionOfPointOnSecondcurve = secondOffsetCurve.Project(intersectionPointTrf);
                    IntersectionResult projectionOfPointOnFirstcurve = firstOffsetCurve.Project(intersectionPointTrf);

                    // if points are extremes of curve return the intersection point
                    if ((projectionOfPointOnSecondcurve.XYZPoint.IsAlmostEqualTo(secondOffsetCurveEnd) || projectionOfPointOnSecondcurve.XYZPoint.IsAlmostEqualTo(secondOffsetCurveStart)) &&
                    (projectionOfPointOnFirstcurve.XYZPoint.IsAlmostEqualTo(firstOffsetCurveEnd) || projectionOfPointOnFirstcurve.XYZPoint.IsAlmostEqualTo(firstOffsetCurveStart)))
                    {
                        if (bCheckBetweenCurves)
                        {
                            if (firstOffsetCurveEnd.DistanceTo(intersectionPointTrf) > firstOffsetCurveStart.DistanceTo(intersectionPointTrf) ||
                                secondOffsetCurveStart.DistanceTo(intersectionPointTrf) > secondOffsetCurveEnd.DistanceTo(intersectionPointTrf))
                                return null;
                        }
                        return intersectionPointTrf;
                    }
                }
                else
                {
                    // The gap is the distance between the points on the two curves nearest the
                    // current estimate, and it shrinks as the estimate approaches a true crossing.
                    double gap = secondCurveTangentAtEnd.DistanceTo(firstCurveTangentAtEnd);

                    // the process converge if the new gap is samller than the previous one (delta)
                    if (DoubleUtils.AreEqual(gap, delta, 0.0001) == false && gap < delta)
                        delta = gap;
                    else
                    {
                        Plane firstCurvePlane = null;
                        Plane secondCurvePlane = null;
                        Plane planeToProject = null;
                        FreeFormCurveUtils.getPlaneOfCurve(firstOffsetCurve, out firstCurvePlane);
                        FreeFormCurveUtils.getPlaneOfCurve(secondOffsetCurve, out secondCurvePlane);

                        // The point is snapped into a plane only when exactly one of the two
                        // curves has a plane. With both planar, or neither, the point is left as
                        // it is.
                        if (firstCurvePlane != null && secondCurvePlane == null)
                            planeToProject = firstCurvePlane;

                        if (firstCurvePlane == null && secondCurvePlane != null)
                            planeToProject = secondCurvePlane;

                        if (planeToProject != null)
                        {
                            UV param = null;
                            double distance = double.MaxValue;
                            planeToProject.Project(intersectionPointTrf, out param, out distance);

                            // Rebuilding the point from its UV coordinates drops its component
                            // along the plane normal, which keeps it inside the plane.
                            intersectionPointTrf = (param.U * planeToProject.XVec) + (param.V * planeToProject.YVec) + planeToProject.Origin;
                        }

                        if (bCheckBetweenCurves)
                        {
                            if (firstOffsetCurveEnd.DistanceTo(intersectionPointTrf) > firstOffsetCurveStart.DistanceTo(intersectionPointTrf) ||
                                secondOffsetCurveStart.DistanceTo(intersectionPointTrf) > secondOffsetCurveEnd.DistanceTo(intersectionPointTrf))
                                return null;
                        }
                        return intersectionPointTrf;
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Moves one end of the curve to point. A Line is rebuilt from its kept end to point. Other
        /// curves use their control points, or their tessellation, and drop points from the moved
        /// end until the remaining end point lies closer to the projection of point than to its
        /// neighbour. That end point is then replaced by point and a spline is rebuilt.
        /// </summary>
        public static Curve adjustCurve(Curve curve, XYZ point, bool adjustAtEnd)
        {
            if (curve as Line != null)
            {
                XYZ start;
                XYZ end;
                if (adjustAtEnd)
                {
                    start = curve.GetEndPoint(0);
                    end = point;
                }
                else
                {
                    start = point;
                    end = curve.GetEndPoint(1);
                }
                return Line.CreateBound(start, end);
            }


            IntersectionResult projectionOfPointOnCurve = curve.Project(point);
            IList<XYZ> newPointsList = new List<XYZ>();

            HermiteSpline spline = curve as HermiteSpline;
            if (spline != null)
                newPointsList = spline.ControlPoints;
            else
                newPointsList = curve.Tessellate();

            if (adjustAtEnd)
            {
                // This is an exact equality test, so only a projection that lands precisely on the
                // end parameter takes this branch and replaces just the last point.
                if (projectionOfPointOnCurve.Parameter == curve.GetEndParameter(1))
                {
                    newPointsList[newPointsList.Count - 1] = point;
                    return FreeFormCurveUtils.CreateSpline(newPointsList.ToList());
                }
                while (newPointsList.Count > 1)
                {
                    // Example with points at x = 0, 1, 2 and 3 and a projection at x = 1.4. The
                    // point 3 is removed because 1 < 1.6. The point 2 stays because 1 < 0.6 is
                    // false, and it is replaced, leaving 0, 1, 1.4.
                    if (newPointsList[newPointsList.Count - 1].DistanceTo(newPointsList[newPointsList.Count - 2]) < newPointsList[newPointsList.Count - 1].DistanceTo(projectionOfPointOnCurve.XYZPoint))
                        newPointsList.RemoveAt(newPointsList.Count - 1);
                    else
                    {
                        newPointsList[newPointsList.Count - 1] = point;
                        return FreeFormCurveUtils.CreateSpline(newPointsList.ToList());
                    }
                }
            }
            else
            {
                if (projectionOfPointOnCurve.Parameter == curve.GetEndParameter(0))
                {
                    newPointsList[0] = point;
                    return FreeFormCurveUtils.CreateSpline(newPointsList.ToList());
                }
                while (newPointsList.Count > 1)
                {
                    // The same rule as above, applied from the start of the list.
                    if (newPointsList[0].DistanceTo(newPointsList[1]) < newPointsList[0].DistanceTo(projectionOfPointOnCurve.XYZPoint))
                        newPointsList.RemoveAt(0);
                    else
                    {
                        newPointsList[0] = point;
                        return FreeFormCurveUtils.CreateSpline(newPointsList.ToList());
                    }
                }
            }

            // Reached only when the list is down to one point.
            return FreeFormCurveUtils.CreateSpline(newPointsList.ToList());
        }


        /// <summary>
        /// Works like removeInvalidCurveLoopsImproved, but finds contact by sampling. For each
        /// curve it scans later curves from the end of the chain. It steps backward along each one
        /// from its end parameter in steps of offsetTolerance, in raw parameter units, until a
        /// sample lies within tolerance of the first curve.
        /// </summary>
        private List<IntersectionInfo> removeInvalidCurveLoops(List<IntersectionInfo> curves)
        {
            if (curves.Count <= 1)
                return curves;

            double offsetTolerance = DoubleUtils.OffsetTolerance();

            for (int firstIndex = 0; firstIndex < curves.Count; firstIndex++)
            {
                Curve firstcurveToCheck = curves[firstIndex].CurveTrf;

                int secondIndex = curves.Count - 1;
                while (secondIndex > firstIndex)
                {
                    Curve secondCurveToCheck = curves[secondIndex].CurveTrf;

                    double loopEarlierCurveStart = secondCurveToCheck.GetEndParameter(0);
                    double loopEarlierCurveEnd = secondCurveToCheck.GetEndParameter(1);

                    IntersectionResult oldProjection = null;
                    double loopEarlierPointParameterNoMoreIncluded = (loopEarlierCurveEnd - offsetTolerance);
                    bool found = false;
                    XYZ lastSelectedPoint = null;
                    // loop of loop
                    while (loopEarlierPointParameterNoMoreIncluded > loopEarlierCurveStart + offsetTolerance)
                    {

                        lastSelectedPoint = secondCurveToCheck.Evaluate(loopEarlierPointParameterNoMoreIncluded, false);
                        // Samples near either end of the first curve are skipped, so ordinary
                        // contact at a joint does not count as a loop.
                        if (lastSelectedPoint.DistanceTo(firstcurveToCheck.GetEndPoint(1)) < offsetTolerance ||
                            lastSelectedPoint.DistanceTo(firstcurveToCheck.GetEndPoint(0)) < offsetTolerance)
                        {
                            loopEarlierPointParameterNoMoreIncluded -= offsetTolerance;
                            continue;
                        }

                        IntersectionResult projectionOfPointOnSecondcurve = firstcurveToCheck.Project(lastSelectedPoint);
                        oldProjection = projectionOfPointOnSecondcurve;
                        if (projectionOfPointOnSecondcurve != null)
                        {
                            if (Math.Abs(projectionOfPointOnSecondcurve.Distance) < offsetTolerance)
                            {
                                found = true;
                                break;
                            }
                        }
                        loopEarlierPointParameterNoMoreIncluded -= offsetTolerance;
                    }

                    if (found && oldProjection != null)
                    {
                        XYZ first = firstcurveToCheck.GetEndPoint(0);
                        XYZ second = oldProjection.XYZPoint;
                        XYZ third = lastSelectedPoint;
                        XYZ fourth = secondCurveToCheck.GetEndPoint(1);
                        // The crossing is looked for between the first curve, from its start to
                        // the contact point, and the second curve, from the contact sample to its
                        // end.
                        XYZ crossPoint = getCrossPoint(firstcurveToCheck, secondCurveToCheck, first, second, third, fourth);

                        if (crossPoint != null)
                        {
                            curves[firstIndex].CurveTrf = adjustCurve(curves[firstIndex].CurveTrf, crossPoint, true);
                            curves[secondIndex].CurveTrf = adjustCurve(curves[secondIndex].CurveTrf, crossPoint, false);

                            bool curveRemovedInLoop = false;
                            // Every curve strictly between the two is deleted, which removes the
                            // loop. The continue re-runs the check with secondIndex now next to
                            // firstIndex.
                            while (secondIndex - 1 > firstIndex)
                            {
                                curves.RemoveAt(secondIndex - 1);
                                curveRemovedInLoop = true;
                                secondIndex--;
                            }
                            if (curveRemovedInLoop)
                                continue;
                        }
                    }
                    secondIndex--;
                }
            }

            return curves;
        }

        /// <summary>
        /// For each curve, scans the later curves from the end of the chain. When one comes within
        /// tolerance of the first curve, both are trimmed at their crossing and every curve between
        /// them is dropped. The list is changed in place and also returned.
        /// </summary>
        private List<IntersectionInfo> removeInvalidCurveLoopsImproved(List<IntersectionInfo> curves)
        {
            if (curves.Count <= 1)
                return curves;

            double offsetTolerance = DoubleUtils.OffsetTolerance();
            for (int firstIndex = 0; firstIndex < curves.Count; firstIndex++)
            {
                Curve firstCurveToCheck = curves[firstIndex].CurveTrf;

                int secondIndex = curves.Count - 1;
                while (secondIndex > firstIndex)
                {
                    Curve secondCurveToCheck = curves[secondIndex].CurveTrf;
                    IList<ClosestPointsPairBetweenTwoCurves> pointsPairs = new List<ClosestPointsPairBetweenTwoCurves>();
                    try
                    {
                        // An exception from ComputeClosestPoints leaves pointsPairs empty, and the
                        // pair is simply skipped.
                        firstCurveToCheck.ComputeClosestPoints(secondCurveToCheck, true, true, false, ref pointsPairs);
                    }
                    catch
                    { }
                    // loop of loop
                    if (pointsPairs != null && pointsPairs.Count > 0)
                    {
                        double minParameter = Double.MaxValue;
                        int indexofMinParameter = -1;
                        // Picks the qualifying pair with the smallest parameter on the first
                        // curve, that is, the earliest contact along it. Pairs with a distance at
                        // or below tolerance qualify, except those that
                        // getDistanceAlongCurveAtParameter places at zero distance.
                        for (int i = 0; i < pointsPairs.Count; i++)
                            if (DoubleUtils.IsZero(firstCurveToCheck.getDistanceAlongCurveAtParameter(pointsPairs[i].ParameterOnFirstCurve, true), DoubleUtils.ShortCurveLenghtTollerance) == false)
                                if (pointsPairs[i].ParameterOnFirstCurve < minParameter && (DoubleUtils.AreEqual(pointsPairs[i].Distance, offsetTolerance) || pointsPairs[i].Distance < offsetTolerance))
                                {
                                    minParameter = pointsPairs[i].ParameterOnFirstCurve;
                                    indexofMinParameter = i;
                                }

                        if (indexofMinParameter > -1)
                        {
                            XYZ first = firstCurveToCheck.GetEndPoint(0);
                            XYZ second = firstCurveToCheck.Evaluate(pointsPairs[indexofMinParameter].ParameterOnFirstCurve, false);
                            XYZ third = secondCurveToCheck.Evaluate(pointsPairs[indexofMinParameter].ParameterOnSecondCurve, false);
                            XYZ fourth = secondCurveToCheck.GetEndPoint(1);
                            XYZ crossPoint = getCrossPoint(firstCurveToCheck, secondCurveToCheck, first, second, third, fourth);

                            if (crossPoint != null)
                            {
                                curves[firstIndex].CurveTrf = adjustCurve(curves[firstIndex].CurveTrf, crossPoint, true);
                                curves[secondIndex].CurveTrf = adjustCurve(curves[secondIndex].CurveTrf, crossPoint, false);

                                bool curveRemovedInLoop = false;
                                // Removing the curves between the pair closes the loop. After
                                // continue, the while loop rechecks firstIndex against the curve
                                // that now follows it directly.
                                while (secondIndex - 1 > firstIndex)
                                {
                                    curves.RemoveAt(secondIndex - 1);
                                    curveRemovedInLoop = true;
                                    secondIndex--;
                                }
                                if (curveRemovedInLoop)
                                    continue;
                            }
                        }
                    }
                    secondIndex--;
                }
            }

            return curves;
        }


        /// <summary>
        /// Splits a curve into runs of sample points where the basic offset is usable, and returns
        /// one spline per run. A Line is returned whole. Null is returned when the curve is null,
        /// has no samples, or yields no spline.
        /// </summary>
        private List<Curve> getOffsetablePortions(IntersectionInfo info)
        {
            if (info.CurveTrf == null)
                return null;

            if (info.CurveTrf as Line != null)
                return new List<Curve> { info.CurveTrf };

            // DebugModes chooses between the Tessellate points and the curve's own sample points.
            List<XYZ> Tesselating = DebugModes.TesselateSamplePoints() ? info.CurveTrf.Tessellate().ToList() : info.CurveTrf.ExtractSamplePoints();

            if (Tesselating == null ||
                Tesselating.Count == 0)
                return null;

            List<Curve> Offsetable = new List<Curve>();
            bool bOffsetable = true;
            List<XYZ> points = new List<XYZ>();
            for (int i = 0; i < Tesselating.Count; i++)
            {
                IntersectionResult projectionOfPointOnCurve = info.CurveTrf.Project(Tesselating[i]);

                if (projectionOfPointOnCurve != null)
                {
                    Transform tangent = info.CurveTrf.ComputeDerivatives(projectionOfPointOnCurve.Parameter, false);

                    if (tangent != null &&
                        tangent.BasisX != null &&
                        !tangent.BasisX.IsZeroLength())
                    {
                        bool bVectorIsOffsetable = false;

                        if (tangent.BasisY != null &&
                            tangent.BasisY.IsZeroLength() == false)
                        {
                            XYZ point = Tesselating[i];
                            // The first and last samples are moved slightly inside the curve for
                            // the test only; the unmoved sample is what gets stored in points.
                            if (i == 0)
                                point = info.CurveTrf.Evaluate(0.000001, true);
                            if (i == Tesselating.Count - 1)
                                point = info.CurveTrf.Evaluate(0.999999, true);

                            XYZ firstOffsetPointTrf = null;
                            XYZ secondOffsetPointTrf = null;
                            bool invalidOffset = false;
                            bool onBothFacesExtents = false;
                            XYZ newPoint = BasicManifoldPointOffset(point, info, out firstOffsetPointTrf, out secondOffsetPointTrf, out invalidOffset, out onBothFacesExtents);
                            // A sample without a basic offset is left out of the runs. On the last
                            // sample the run is closed here, and continue skips the closing step
                            // below, so the run is not added twice.
                            if (newPoint == null)
                            {
                                if (i == Tesselating.Count - 1)
                                {
                                    Curve lastCurve = FreeFormCurveUtils.CreateSpline(points);
                                    if (lastCurve != null)
                                        Offsetable.Add(lastCurve);
                                }
                                continue;
                            }
                            double curvatureRadius = getCurvatureRadius(tangent.BasisX, tangent.BasisY);
                            XYZ centerOfCurvature = point + (tangent.BasisY.Normalize().Multiply(curvatureRadius));

                            // A sample is not offsettable when its displacement is perpendicular
                            // to the vector from the new point to the center of curvature, meaning
                            // the dot product is zero.
                            bVectorIsOffsetable = DoubleUtils.IsZero((newPoint - point).DotProduct(centerOfCurvature - newPoint)) == false;
                        }
                        else
                        {
                            //this is a segment
                            bVectorIsOffsetable = true;
                        }

                        // A change of state closes the current run. Only offsettable samples are
                        // collected, so a run that closes while non-offsettable samples were being
                        // passed holds an empty list.
                        if (bOffsetable != bVectorIsOffsetable)
                        {
                            Curve newCurve = FreeFormCurveUtils.CreateSpline(points);
                            if (newCurve != null)
                                Offsetable.Add(newCurve);
                            points.Clear();
                        }
                        if (bVectorIsOffsetable)
                            points.Add(Tesselating[i]);

                        bOffsetable = bVectorIsOffsetable;
                    }
                }

                // The final sample always closes the last run.
                if (i == Tesselating.Count - 1)
                {
                    Curve newCurve = FreeFormCurveUtils.CreateSpline(points);
                    if (newCurve != null)
                        Offsetable.Add(newCurve);
                }
            }
            if (Offsetable.Count == 0)
                return null;
            return Offsetable;
        }

        /// <summary>
        /// Returns the radius of curvature from the first and second derivatives. Only X and Y are
        /// used, so this is the radius of the curve's projection onto the XY plane. Example for a
        /// circle of radius 2 at t = 0, with derivatives (0,2) and (-2,0): the numerator is
        /// sqrt(4^3) = 8, the denominator is |0*0 - (-2)*2| = 4, and the radius is 2.
        /// </summary>
        public static double getCurvatureRadius(XYZ firstDerivative, XYZ secondDerivative)
        {
            double firstPow = Math.Sqrt(Math.Pow(((firstDerivative.X * firstDerivative.X) + (firstDerivative.Y * firstDerivative.Y)), 3));
            double secondPow = Math.Abs((firstDerivative.X * secondDerivative.Y) - (secondDerivative.X * firstDerivative.Y));

            // A zero denominator means no curvature in XY, and double.MaxValue stands for an
            // unbounded radius.
            if (DoubleUtils.IsZero(secondPow))
                return double.MaxValue;

            return firstPow / secondPow;
        }
    }
}

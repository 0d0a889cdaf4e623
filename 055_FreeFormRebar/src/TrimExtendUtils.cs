/*
 * Trims or extends free-form rebar bars, each held as a list of curves, so that their start and
 * end reach start and end constraint faces, shifted by the faces' cover distance and a constraint
 * offset. ExecuteTrimExtend first runs the batch Execute over every bar, then optionally retries
 * the open ends with targets from the finder, then fillets each bar and adds it to the finder's
 * data, stopping at the first rejected bar. Execute picks a pair of face intersections for each
 * bar and, for each open end, tries Trim and falls back to Extend, in two rounds. Trim, Extend and
 * their helpers edit the curve list in place, at index 0 when iEnd is 0 and at the last index
 * otherwise.
 */
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System.Windows.Forms;

namespace FreeFormRebar
{
    /// <summary>
    /// Extension methods that move the ends of rebar curve lists onto constraint faces and report
    /// which ends were resolved.
    /// </summary>
    public static class TrimExtendUtils
    {
        /// <summary>
        /// Returns false when the batch Execute resolves no end on any bar, or when Revit rejects a
        /// bar's geometry. Returns true once every bar has been added, or early when the finder has
        /// ignored faces and a bar is still not fully resolved. Bars are handled in list order and
        /// each is added to Finder.Data as soon as it is processed.
        /// </summary>
        public static bool ExecuteTrimExtend(this RebarCurveContainer RebarGeometry, RebarConstraintFinder Finder)
        {
            // The batch call is false only for an empty list or when every bar that was not
            // already BothResolved failed at both ends. A list whose bars are all BothResolved
            // therefore still passes.
            bool isTrimExtendValid = RebarGeometry.BarCurves.Execute(Finder.StartFaces, Finder.EndFaces);
            if (isTrimExtendValid)
            {
                // These two composed faces live outside the loop and keep the finder's offsets.
                // Any faces put into them while one bar is handled are seen when later bars are
                // handled, which is why the Faces.Count checks come first.
                ComposedFace vStartFacesTrimExtend = new ComposedFace();
                vStartFacesTrimExtend.Offset = Finder.StartFaces.Offset;

                ComposedFace vEndFacesTrimExtend = new ComposedFace();
                vEndFacesTrimExtend.Offset = Finder.EndFaces.Offset;
                // Starts at -1 because it is incremented at the top of each pass, so it holds the
                // bar's zero-based position when it reaches FindConstraintTargets.
                int CurrentBarIndex = -1;
                foreach (TrimExtendBarInfo item in RebarGeometry.BarCurves)
                {
                    CurrentBarIndex++;
                    if (Finder.SearchForConstraints)
                    {
                        bool StartConstraintRunningAgain = false;
                        bool EndConstraintRunningAgain = false;
                        switch (item.Status)
                        {
                            // Only the end side is open here. The loop first retries with the
                            // gathered end faces. If the end is still open, it asks the finder for
                            // end targets, where the first argument false goes with the end side.
                            // On success it runs Execute again with the finder's full face sets.
                            case TrimExtendBarStatus.StartResolved:
                                if (vEndFacesTrimExtend.Faces.Count > 0) 
                                {
                                    item.Execute(Finder.StartFaces, vEndFacesTrimExtend);
                                }
                                if (item.Status == TrimExtendBarStatus.StartResolved)
                                {
                                    if (Finder.FindConstraintTargets(false, item, vEndFacesTrimExtend, CurrentBarIndex, RebarGeometry.BarCurves.Count))
                                    {
                                        item.Execute(Finder.StartFaces, Finder.EndFaces);
                                    }
                                }
                                break;
                            // Mirror of the start-resolved case: the start side is retried, and
                            // the finder is called with true for the start side.
                            case TrimExtendBarStatus.EndResolved:
                                if (vStartFacesTrimExtend.Faces.Count > 0)
                                {
                                    item.Execute(vStartFacesTrimExtend, Finder.EndFaces);
                                }
                                if (item.Status == TrimExtendBarStatus.EndResolved)
                                {
                                    if (Finder.FindConstraintTargets(true, item, vStartFacesTrimExtend, CurrentBarIndex, RebarGeometry.BarCurves.Count))
                                    {
                                        item.Execute(Finder.StartFaces, Finder.EndFaces);
                                    }
                                }
                                break;
                            // Both sides are open, so the start is tried first and then the end.
                            // Each finder search only records whether it succeeded. A single
                            // re-run of Execute afterwards covers both searches.
                            case TrimExtendBarStatus.NoneResolved:
                                if (vStartFacesTrimExtend.Faces.Count > 0)
                                {
                                    item.Execute(vStartFacesTrimExtend, Finder.EndFaces);
                                }
                                // After the retry, the start search runs whenever the status is
                                // anything other than StartResolved.
                                if (item.Status != TrimExtendBarStatus.StartResolved)
                                {
                                    StartConstraintRunningAgain = Finder.FindConstraintTargets(true, item, vStartFacesTrimExtend, CurrentBarIndex, RebarGeometry.BarCurves.Count);
                                }

                                if (vEndFacesTrimExtend.Faces.Count > 0)
                                {
                                    item.Execute(Finder.StartFaces, vEndFacesTrimExtend);
                                }
                                // The end search is skipped once the end is resolved on its own or
                                // together with the start.
                                if (item.Status != TrimExtendBarStatus.EndResolved && item.Status != TrimExtendBarStatus.BothResolved)
                                {
                                    EndConstraintRunningAgain = Finder.FindConstraintTargets(false, item, vEndFacesTrimExtend, CurrentBarIndex, RebarGeometry.BarCurves.Count);
                                }
                                //Warning, this will ignore the last intersection found by the previous call
                                if (StartConstraintRunningAgain || EndConstraintRunningAgain)
                                {
                                    item.Execute(Finder.StartFaces, Finder.EndFaces);
                                }
                                break;
                            default:
                                {
                                    break;
                                }
                        }
                    }

                    // When the finder ignored any start, end or host faces and this bar still
                    // lacks a resolved end, all geometry added so far is cleared and the
                    // container's curves are written back into Finder.Data. The method then
                    // returns true without adding the remaining bars through this loop.
                    if ((Finder.IgnoredEndFaces.Count>0 || Finder.IgnoredStartFaces.Count > 0 || Finder.IgnoredHostFaces.Count > 0) && item.Status != TrimExtendBarStatus.BothResolved)
                    {
                        Finder.Data.ClearAllAddedBarGeometry();
                        RebarGeometry.FillCurveContainerWithCurves(Finder.Data);
                        return true;
                    }
                    
                    //Applies fillets selectively
                    CurveLoop vCurvesForRebarToCreate = CurveLoop.Create(item.Bar.ProcessBarForValidFillets(RebarGeometry.BendingRadius));
                    RebarFreeFormValidationResult FeedbackFromRevit = Finder.Data.AddBarGeometry(vCurvesForRebarToCreate);                    

                    // Bars added before this one stay in Finder.Data when a later bar is rejected.
                    if (FeedbackFromRevit != RebarFreeFormValidationResult.Success)
                    {
                        return false;
                    }
                    // The filleted curves replace the bar, so the container holds exactly the
                    // geometry that Revit accepted.
                    item.Bar = vCurvesForRebarToCreate.ToList<Curve>();
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds an unbound line that starts at the chosen end point and runs along the curve's
        /// tangent there, pointing away from the bar. At the start the derivative is reversed. For
        /// a line from (0,0,0) to (10,0,0) with nEnd 0, the origin is (0,0,0) and the direction is
        /// (-1,0,0). Because the direction is normalized, a raw parameter t on this line lies t
        /// units beyond the end.
        /// </summary>
        public static Line CreateTangentAtEnd(this Curve curve, int nEnd)
        {
            Transform trf = curve.ComputeDerivatives(nEnd, true);
            return Line.CreateUnbound(curve.GetEndPoint(nEnd), trf.BasisX.Normalize() * (nEnd == 0 ? -1 : 1));
        }

        /// <summary>
        /// Returns a signed distance along the bar end's outward direction, measured from the face
        /// intersection point. Negative values move back into the bar. The result combines the
        /// constraint offset with the shift needed to bring the end onto the cover plane, which is
        /// the face's tangent plane moved inward against the face normal by the face's cover
        /// distance. Extend passes its tangent line, and Trim passes null.
        /// </summary>
        static double ComputeTotalOffset(this BarIntersection intersection, IList<Curve> CurrentBar ,Line tangentTrf, double ConstraintOffset, int iEnd)
        {
            // With no cover, the constraint offset alone is the answer.
            if (intersection.CurveIntersection.Value.CoverDistance == 0)
            {
                return ConstraintOffset;
            }
            XYZ vNormAtBarIntarseciont = intersection.CurveIntersection.Value.ComputeNormal(intersection.CurveIntersection.Key.UVPoint);
            XYZ barIntWCSPoint = intersection.GetWCSPoint();
            XYZ barCoverDirection = vNormAtBarIntarseciont.Normalize() * -1;

            Transform offsetByConcreteCover = Transform.CreateTranslation(barCoverDirection * intersection.CurveIntersection.Value.CoverDistance);
            XYZ finalLocation = offsetByConcreteCover.OfPoint(barIntWCSPoint);
            Plane coverPlane = Plane.CreateByNormalAndOrigin(vNormAtBarIntarseciont, finalLocation);

            // Accumulates the length walked from the bar end, along the tangent gap and then along
            // the curves, toward the point where the bar meets the cover plane.
            double startParam = 0;


            // The tangent is given only from Extend, where the intersection can lie beyond the
            // bar's current end. The gap between that end and the intersection is handled first.
            if (tangentTrf != null)
            {
                XYZ firstExistingEndpoint = CurrentBar.GetCurve(iEnd).GetEndPoint(iEnd);
                double distanceBetweenEndpointAndIntersection = firstExistingEndpoint.DistanceTo(barIntWCSPoint);

                // A gap no longer than the short-curve tolerance is simply counted, and the curve
                // walk below continues from there.
                bool isIntersectionWithinEndpoint =
                    DoubleUtils.IsLessThan(distanceBetweenEndpointAndIntersection, DoubleUtils.ShortCurveLenghtTollerance)
                    || DoubleUtils.AreEqual(distanceBetweenEndpointAndIntersection, DoubleUtils.ShortCurveLenghtTollerance);

                if (isIntersectionWithinEndpoint)
                {
                    startParam += distanceBetweenEndpointAndIntersection;
                }
                else
                {
                    try
                    {
                        // Line.CreateBound can throw for a gap that is too short. The empty catch
                        // then leaves the walk below to decide.
                        Line distFromEndpointToIntersection = Line.CreateBound(firstExistingEndpoint, barIntWCSPoint);
                        XYZ zeroCoverIntersection = FreeFormCurveUtils.IntersectWithLine(coverPlane, distFromEndpointToIntersection);
                        // The cover plane crosses the gap between the end and the intersection, so
                        // the final point lies short of the intersection and the result is reduced
                        // by that stretch.
                        if(zeroCoverIntersection != null)
                        {
                            double distanceFromIntersectionToZeroCoverPoint = barIntWCSPoint.DistanceTo(zeroCoverIntersection);
                            return ConstraintOffset - distanceFromIntersectionToZeroCoverPoint;
                        }
                        else
                        {
                            //If there is a chance for both ways, we should always test the instersection in the direction
                            //of the installation before anything else
                            XYZ facesNormDir = vNormAtBarIntarseciont.Normalize();
                            // This builds a second plane offset by the cover along the normal, on
                            // the other side of the face. A crossing there lies past the
                            // intersection, so that distance is added to the offset.
                            Transform coverTranslationToAffectPlane = Transform.CreateTranslation(facesNormDir * intersection.CurveIntersection.Value.CoverDistance);
                            Plane planeWithOffset = Plane.CreateByNormalAndOrigin(vNormAtBarIntarseciont, coverTranslationToAffectPlane.OfPoint(barIntWCSPoint));
                            XYZ inBarWCS = FreeFormCurveUtils.IntersectWithLine(planeWithOffset, distFromEndpointToIntersection);

                            if (inBarWCS != null)
                            {
                                return ConstraintOffset + barIntWCSPoint.DistanceTo(inBarWCS);
                            }
                            else
                            {
                                // Neither plane crosses the gap, so its full length is counted
                                // before the curves are walked.
                                startParam = distFromEndpointToIntersection.Length;
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }

            bool isFirstCurve = true;
            IEnumerable<Curve> BarCurveExtraction;
            // For the end side the curves are walked from the last to the first.
            // Enumerable.Reverse yields them in reverse without changing the list.
            if(iEnd != 0)
            {
                BarCurveExtraction = CurrentBar.Reverse<Curve>();
            }
            else
            {
                BarCurveExtraction = CurrentBar;
            }

            foreach (Curve curve in BarCurveExtraction)
            {
                bool isIntersectionConfirmed = false;
                // A null result means the cover plane does not cross this curve.
                List<XYZ> LineIntersectionWithCurve = FreeFormCurveUtils.IntersectWithCurve(coverPlane, curve, DoubleUtils.GetIntersectionEpsilon());
                if (LineIntersectionWithCurve == null)
                {
                    // For a first curve with no crossing, the cover plane is looked for along the
                    // outward tangent beyond the bar end. If the plane is hit, the tangent
                    // distance is added. Then either the intersection is the bar end itself, or it
                    // lies on this curve and the part from the bar-end side to the point is added.
                    // Otherwise the whole curve is added and the walk moves on.
                    if (isFirstCurve)
                    {
                        isFirstCurve = false;
                        Line TangentAtEnd = curve.CreateTangentAtEnd(iEnd);
                        XYZ TangentIntersectionWithCover = FreeFormCurveUtils.IntersectWithRay(coverPlane, TangentAtEnd, DoubleUtils.GetIntersectionEpsilon());
                        if (TangentIntersectionWithCover != null)
                        {
                            startParam += TangentAtEnd.Origin.DistanceTo(TangentIntersectionWithCover);
                            if (curve.GetEndPoint(iEnd).IsAlmostEqualTo(barIntWCSPoint))
                            {
                                return ConstraintOffset + startParam;
                            }
                            else if(GeomUtils.IsOnCurve(barIntWCSPoint, curve, out double normParameter, true))
                            {
                                // Example with iEnd 0, a curve of length 8 and the point at
                                // normalized 0.25: the method adds 2, the length from the curve
                                // start to the point. With iEnd 1 it would add 6, the length from
                                // the point to the curve end.
                                return ConstraintOffset + startParam + (iEnd == 0 ? curve.Length * normParameter : curve.Length - curve.Length * normParameter);
                            }
                            else
                            {
                                startParam += curve.Length;
                                continue;
                            }
                        }
                    }
                    // This adds the part of the curve between the intersection point and the curve
                    // end away from iEnd, or the whole curve when the point is not on it.
                    if (GeomUtils.IsOnCurve(barIntWCSPoint, curve, out double normParameterISCURVE, true))
                    {
                        startParam += iEnd == 0 ? curve.Length - curve.Length * normParameterISCURVE : curve.Length * normParameterISCURVE;
                    }
                    else
                    {
                        startParam += curve.Length;
                    }
                }
                else
                {
                    // The cover plane crosses this curve. Among the crossings that lie on the
                    // curve, the one nearest in normalized parameter to the intersection point is
                    // used. When the point is not on the curve, the reference is iEnd, the curve's
                    // bar-end side.
                    double Smallestdistance = double.MaxValue;

                    if (!GeomUtils.IsOnCurve(barIntWCSPoint, curve, out double compareValue, true))
                    {
                        compareValue = iEnd;
                    }
                    foreach (XYZ ptCommon in LineIntersectionWithCurve)
                    {
                        if (GeomUtils.IsOnCurve(ptCommon, curve, out double FinalParam, true))
                        {
                            double distance = Math.Abs(compareValue - FinalParam);
                            if (Smallestdistance > distance)
                            {
                                Smallestdistance = distance;
                                isIntersectionConfirmed = true;
                            }
                        }
                    }
                    if (!isIntersectionConfirmed)
                    {
                        //This curve is only an origin for distances
                        startParam += curve.Length;
                    }
                    else
                    {
                        // Example with iEnd 1 and the point not on a curve of length 4: the
                        // reference is 1, a crossing at 0.75 is 0.25 away, and 1.0 is added before
                        // the result is returned as a backward move.
                        startParam += curve.Length * Smallestdistance;
                        return ConstraintOffset - startParam;
                    }
                }
            }
            // No curve crossed the cover plane, so the whole walked length is taken as a move back
            // into the bar.
            return ConstraintOffset - startParam;
        }

        /// <summary>
        /// Returns the first curve for iEnd 0 and the last curve for any other value. An empty list
        /// throws.
        /// </summary>
        static Curve GetCurve(this IList<Curve> curveArr, int iEnd) => curveArr[iEnd == 0 ? 0 : curveArr.Count - 1];        

        /// <summary>
        /// Wraps a single bar in a list. The result is true when the bar was already BothResolved
        /// or when at least one of its ends gets resolved now.
        /// </summary>
        public static bool Execute(this TrimExtendBarInfo BarCurve, ComposedFace StartConstraint, ComposedFace EndConstraint)
        {
            return Execute(new List<TrimExtendBarInfo> { BarCurve }, StartConstraint, EndConstraint);
        }

        /// <summary>
        /// For each bar that is not BothResolved, each open end gets a trim at the chosen
        /// intersection and, if that fails, an extension along the end tangent to the constraint
        /// faces. This is done once, and then a second time against a freshly computed intersection
        /// pair for the ends that are still open. Ends already resolved in the incoming status are
        /// never touched.
        /// </summary>
        public static bool Execute(this List<TrimExtendBarInfo> BarCurves, ComposedFace StartConstraint, ComposedFace EndConstraint)
        {
            int CompleteUnsuccessful = 0;
            foreach (var bInfo in BarCurves)
            {
                if (bInfo.Status != TrimExtendBarStatus.BothResolved)
                {
                    IList<Curve> CurrentBar = bInfo.Bar;
                    TrimExtendBarStatus barStatusToProcess = bInfo.Status;
                    // Snapshot of the last accepted geometry. A failed trim may already have
                    // removed curves, and before extending, the bar is restored from this snapshot
                    // whenever the curve count has changed.
                    List<Curve> LastBarList = new List<Curve>(CurrentBar);

                    // The pair is computed from the bar's geometry before any edits. Either side
                    // of it may be null.
                    BarIntersectionPair bestBarIntersectionPair = computeBestBarIntersectionPair(CurrentBar, StartConstraint.Faces, EndConstraint.Faces);
                    bool startConstraintApplied = barStatusToProcess == TrimExtendBarStatus.StartResolved || barStatusToProcess == TrimExtendBarStatus.BothResolved ? true : false;
                    bool endConstraintApplied = barStatusToProcess == TrimExtendBarStatus.EndResolved || barStatusToProcess == TrimExtendBarStatus.BothResolved ? true : false;

                    //First try trim
                    if (!startConstraintApplied)
                    {
                        if (bestBarIntersectionPair != null)
                        {
                            // Index 0 selects the bar start. Trim returns false when the start
                            // intersection is null.
                            if (Trim(bestBarIntersectionPair.StartIntersection, CurrentBar, 0, StartConstraint.Offset, bInfo.barDiameter))
                            {
                                startConstraintApplied = true;
                                LastBarList = new List<Curve>(CurrentBar);
                            }
                        }
                        if (!startConstraintApplied)
                        {
                            if (CurrentBar.Count != LastBarList.Count)
                            {
                                CurrentBar = new List<Curve>(LastBarList);
                            }
                            if (Extend(StartConstraint, CurrentBar, 0, bInfo.barDiameter))
                            {
                                startConstraintApplied = true;
                                LastBarList = new List<Curve>(CurrentBar);
                            }
                        }
                    }
                    if (!endConstraintApplied)
                    {
                        if (bestBarIntersectionPair != null)
                        {
                            if (Trim(bestBarIntersectionPair.EndIntersection, CurrentBar, 1, EndConstraint.Offset, bInfo.barDiameter))
                            {
                                endConstraintApplied = true;
                                LastBarList = new List<Curve>(CurrentBar);
                            }
                        }
                        if (!endConstraintApplied)
                        {
                            if (CurrentBar.Count != LastBarList.Count)
                            {
                                CurrentBar = new List<Curve>(LastBarList);
                            }
                            if (Extend(EndConstraint, CurrentBar, 1, bInfo.barDiameter))
                            {
                                endConstraintApplied = true;
                                LastBarList = new List<Curve>(CurrentBar);
                            }
                        }
                    }
                    //If either is not successful, searches for another comapctible intersection
                    if ((!startConstraintApplied || !endConstraintApplied))
                    {
                        // The first round may have changed the bar, so the intersections are
                        // looked up again before the second attempt.
                        bestBarIntersectionPair = computeBestBarIntersectionPair(CurrentBar, StartConstraint.Faces, EndConstraint.Faces);
                    }

                    if (!startConstraintApplied)
                    {
                        if (bestBarIntersectionPair != null)
                        {
                            if (Trim(bestBarIntersectionPair.StartIntersection, CurrentBar, 0, StartConstraint.Offset, bInfo.barDiameter))
                            {
                                startConstraintApplied = true;
                                LastBarList = new List<Curve>(CurrentBar);
                            }
                        }
                        if (!startConstraintApplied)
                        {
                            if (CurrentBar.Count != LastBarList.Count)
                            {
                                CurrentBar = new List<Curve>(LastBarList);
                            }
                            if (Extend(StartConstraint, CurrentBar, 0, bInfo.barDiameter))
                            {
                                startConstraintApplied = true;
                                LastBarList = new List<Curve>(CurrentBar);
                            }
                        }
                    }
                    if (!endConstraintApplied)
                    {
                        if (bestBarIntersectionPair != null)
                        {
                            if (Trim(bestBarIntersectionPair.EndIntersection, CurrentBar, 1, EndConstraint.Offset, bInfo.barDiameter))
                            {
                                endConstraintApplied = true;
                                LastBarList = new List<Curve>(CurrentBar);
                            }
                        }
                        if (!endConstraintApplied)
                        {
                            if (CurrentBar.Count != LastBarList.Count)
                            {
                                CurrentBar = new List<Curve>(LastBarList);
                            }
                            if (Extend(EndConstraint, CurrentBar, 1, bInfo.barDiameter))
                            {
                                endConstraintApplied = true;
                                LastBarList = new List<Curve>(CurrentBar);
                            }
                        }
                    }
                    // A copy of the edited curves becomes the bar's geometry, even when no end was
                    // resolved.
                    bInfo.Bar = CurrentBar.ToList();
                    // A bar that enters as StartResolved or EndResolved already has that side
                    // marked applied, so the final else is reached only from other starting
                    // statuses and leaves the status unchanged.
                    if (startConstraintApplied & endConstraintApplied)
                    {
                        bInfo.Status = TrimExtendBarStatus.BothResolved;
                    }
                    else if (startConstraintApplied && !endConstraintApplied)
                    {
                        bInfo.Status = TrimExtendBarStatus.StartResolved;
                    }
                    else if (!startConstraintApplied & endConstraintApplied)
                    {
                        bInfo.Status = TrimExtendBarStatus.EndResolved;
                    }
                    else
                    {
                        CompleteUnsuccessful++;
                    }
                }
            }
            // Example: three bars, one already BothResolved and two failing at both ends, give 2
            // against 3, so the result is true. An empty list gives false.
            return BarCurves.Count != 0 && CompleteUnsuccessful != BarCurves.Count;
        }

        /// <summary>
        /// Moves one bar end to the given face intersection and then applies the total offset along
        /// the bar. RemoveExcessCurves must succeed first, and the intersection must lie on the end
        /// curve that remains. A negative offset walks back into the bar through GoBackAndTrim. A
        /// positive offset either shortens the trim on the end curve or, if it passes the curve's
        /// end, extends along the tangent.
        /// </summary>
        private static bool Trim(BarIntersection bestIntersection, IList<Curve> CurrentBar, int iEnd, double Offset, double barDiameter)
        {
            if (bestIntersection == null || !bestIntersection.RemoveExcessCurves(CurrentBar, iEnd))
            {
                return false;
            }
            //Applies offset
            XYZ vbestIntPoint = bestIntersection.GetWCSPoint();
            double TotalOffset = bestIntersection.ComputeTotalOffset(CurrentBar, null, Offset, iEnd);
            Curve cTrimCurve = CurrentBar[iEnd == 0 ? 0 : CurrentBar.Count - 1];
            double dfParam;
            if (!GeomUtils.IsOnCurve(vbestIntPoint, cTrimCurve, out dfParam, true))
            {
                return false;
            }
            if (TotalOffset != 0)
            {
                double vTotalCurveLen = cTrimCurve.Length;
                // Length along the end curve from the bar-end side to the intersection. Example: a
                // curve of length 10, iEnd 0 and dfParam 0.3 give 3; with iEnd 1 they give 7.
                double vActualLenFromSP = iEnd == 0 ? (dfParam * vTotalCurveLen) : ((1 - dfParam) * vTotalCurveLen);
                if (TotalOffset < 0)
                {//Negative Offset
                    // This is a length measured from the bar end, not a curve parameter. Example:
                    // 3 plus an offset of -2 gives 5, which GoBackAndTrim may find on a later
                    // curve.
                    double dfNewParam = vActualLenFromSP + Math.Abs(TotalOffset);
                    return GoBackAndTrim(CurrentBar, cTrimCurve, iEnd, dfNewParam, TotalOffset, barDiameter);
                }
                else
                {//Positive Offset
                    double newLen = vActualLenFromSP - TotalOffset;
                    // An exact zero keeps the bar unchanged and still counts as resolved.
                    if (newLen == 0)
                    {
                        return true;
                    }
                    if (newLen < 0)
                    {
                        // The target lies beyond the current end curve. It is placed |newLen|
                        // units out on the outward tangent, and the bar is extended there.
                        Line TangentLine = cTrimCurve.CreateTangentAtEnd(iEnd);
                        XYZ NewLocNoTrim = TangentLine.Evaluate(Math.Abs(newLen), false);
                        return DoExtend(CurrentBar, cTrimCurve, NewLocNoTrim, iEnd, barDiameter);
                    }
                    else
                    {
                        // Converts the remaining length back to a normalized parameter. Example: a
                        // length of 10 with newLen 2 gives 0.2 for iEnd 0 and 0.8 for iEnd 1.
                        double param = iEnd == 0 ? (newLen / vTotalCurveLen) : ((vTotalCurveLen - newLen) / vTotalCurveLen);
                        XYZ NewLoc = cTrimCurve.Evaluate(param, true);
                        return DoTrim(CurrentBar, cTrimCurve, NewLoc, iEnd, barDiameter);
                    }
                }
            }
            else
            {//Zero Offset
                // A point that already matches the end needs no new curve.
                if (!vbestIntPoint.IsAlmostEqualTo(cTrimCurve.GetEndPoint(iEnd)))
                {//Compare to see If I should skip this curve or not
                    return DoTrim(CurrentBar, cTrimCurve, vbestIntPoint, iEnd, barDiameter);
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Replaces the end curve with one that stops at bestPoint. Lines and arcs are supported,
        /// and any other curve type returns false. Very short results may be merged into a nearly
        /// collinear neighbour instead. The list is edited in place, so callers holding it see the
        /// change.
        /// </summary>
        static bool DoTrim(IList<Curve> CurrentBar, Curve curve, XYZ bestPoint, int iEnd, double barDiameter)
        {
            Curve result = null;
            double newCurveLenght = 0;
            
            try
            {
                if (curve is Line)
                {
                    if (iEnd == 0)
                    {
                        newCurveLenght = bestPoint.DistanceTo(curve.GetEndPoint(1));
                        result = Line.CreateBound(bestPoint, curve.GetEndPoint(1));
                    }
                    else
                    {
                        newCurveLenght = bestPoint.DistanceTo(curve.GetEndPoint(0));
                        result = Line.CreateBound(curve.GetEndPoint(0), bestPoint);
                    }
                }
                else if (curve is Arc)
                {
                    IntersectionResult itResult = curve.Project(bestPoint);
                    if (itResult != null)
                    {
                        double vNormParamAtIntPoint = curve.ComputeNormalizedParameter(itResult.Parameter);
                        double newNormParamOnSPofCurve = 0;
                        if (iEnd == 0)
                        {
                            // Picks a point halfway between the new end and the kept end so that
                            // the three-point arc stays on the original arc. Example: iEnd 0 with
                            // the point at normalized 0.4 puts the middle at 0.7.
                            newNormParamOnSPofCurve = (1 + vNormParamAtIntPoint) / 2;
                        }
                        else
                        {
                            newNormParamOnSPofCurve = (0 + vNormParamAtIntPoint) / 2;
                        }
                        XYZ vMidPoint = curve.Evaluate(newNormParamOnSPofCurve, true);
                        if (iEnd == 0)
                        {
                            // This length is a sum of two chords. It only serves as the
                            // short-curve test in the catch below.
                            newCurveLenght = bestPoint.DistanceTo(vMidPoint) + vMidPoint.DistanceTo(curve.GetEndPoint(1));
                            result = Arc.Create(bestPoint, curve.GetEndPoint(1), vMidPoint);
                        }
                        else
                        {
                            newCurveLenght = bestPoint.DistanceTo(vMidPoint) + vMidPoint.DistanceTo(curve.GetEndPoint(0));
                            result = Arc.Create(curve.GetEndPoint(0), bestPoint, vMidPoint);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                if (newCurveLenght < DoubleUtils.ShortCurveLenghtTollerance
                    || DoubleUtils.AreEqual(DoubleUtils.ShortCurveLenghtTollerance, newCurveLenght))
                {
                    if (CurrentBar.Count == 1)
                    {
                        return false;
                    }
                    else
                    {
                        CurrentBar.RemoveAt(iEnd == 0 ? 0 : CurrentBar.Count() - 1);
                        return true;
                    }
                }
                return false;
            }

            if (result != null)
            {
                // A result shorter than the diameter-based limit is checked against the
                // neighbouring curve. If the neighbour's direction at the joint is nearly
                // collinear with the trimmed curve's direction at that joint, the trimmed curve is
                // dropped and the neighbour is extended to bestPoint. That is kept only if its end
                // lands within the smallest of 5 mm and a quarter diameter.
                if (result.ApproximateLength < DoubleUtils.GetExtendedCurveLengthDiameterMultiplier() * barDiameter
                    && CurrentBar.Count > 1)
                {
                    XYZ lsLastDerivative = iEnd == 0 ? CurrentBar.ElementAt(1).ComputeDerivatives(iEnd, true).BasisX.Normalize() : CurrentBar.ElementAt(CurrentBar.Count - 2).ComputeDerivatives(iEnd, true).BasisX.Normalize();
                    XYZ lOrDerivative = curve.ComputeDerivatives(1 - iEnd, true).BasisX.Normalize();

                    //If derivative of lastcurve is almost the same as the less nervous, try to extend it
                    if (FreeFormCurveUtils.AreVecsAlmostColinear(lOrDerivative, lsLastDerivative))
                    {
                        IList <Curve> arrayBackup = new List<Curve>(CurrentBar);
                        CurrentBar.RemoveAt(iEnd == 0 ? 0 : CurrentBar.Count - 1);
                        if (DoExtend(CurrentBar, iEnd == 0 ? CurrentBar.ElementAt(0) : CurrentBar.ElementAt(CurrentBar.Count - 1), bestPoint, iEnd, barDiameter))
                        {
                            if (DoubleUtils.IsLessOrAlmostEqual(result.GetEndPoint(iEnd).DistanceTo(CurrentBar.ElementAt(iEnd == 0 ? 0 : CurrentBar.Count - 1).GetEndPoint(iEnd)),
                                DoubleUtils.Min(DoubleUtils.GetFiveMillimetersTolerance(), 0.25 * barDiameter, 1e-09), 1e-09))
                            {
                                return true;
                            }
                        }

                        // The restore clears and refills the same list instance rather than
                        // replacing it, because callers keep a reference to it.
                        CurrentBar.Clear();
                        foreach (Curve item in arrayBackup)
                        {
                            CurrentBar.Add(item);
                        }
                    }
                }

                // After the removal, Count is the position just past the last curve, so the end
                // case appends the new curve.
                CurrentBar.RemoveAt(iEnd == 0 ? 0 : CurrentBar.Count() - 1);
                CurrentBar.Insert(iEnd == 0 ? 0 : CurrentBar.Count(), result);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// dfParam is a length measured from the bar end. Whole curves are skipped until the
        /// remaining length falls strictly inside one curve. The skipped curves are removed, and
        /// that curve is trimmed at the remainder. Example with lengths 2, 3, 4, iEnd 0 and a
        /// length of 4: 4 exceeds 2, leaving 2 on the second curve, so the first curve is removed
        /// and the trim lands at normalized 2/3. A zero offset returns false.
        /// </summary>
        static bool GoBackAndTrim(IList<Curve> CurrentBar, Curve curve, int iEnd, double dfParam, double dfOffset, double barDiameter)
        {
            //If negative, means that I previously removed some stuff off on taht same side, lets get back using that same parameter
            if (dfOffset != 0)
            {
                double dfPositiveParam = Math.Abs(dfParam);
                int iCurCurrentBarCurve = iEnd == 0 ? 0 : CurrentBar.Count() - 1;
                int iIteratorSense = iEnd == 0 ? 1 : -1;
                while (iCurCurrentBarCurve != (iEnd == 0 ? CurrentBar.Count() : -1))
                {
                    double dfCurCurrentBarCurveLen = CurrentBar[iCurCurrentBarCurve].Length;
                    // A remainder that equals a curve's length is treated as passing that curve,
                    // so the cut falls at the joint and the zero check below returns after the
                    // removals.
                    if (dfPositiveParam <= dfCurCurrentBarCurveLen && !DoubleUtils.IsZero(dfPositiveParam - dfCurCurrentBarCurveLen))
                    {
                        break;
                    }
                    else
                    {
                        dfPositiveParam -= dfCurCurrentBarCurveLen;
                        iCurCurrentBarCurve += iIteratorSense;
                    }
                }
                // The length ran past every curve, so the bar is left unchanged and the end fails.
                if (iCurCurrentBarCurve == (iEnd == 0 ? CurrentBar.Count() : -1))
                {
                    return false;
                }

                int curCurrentBarCurve = iEnd == 0 ? 0 : CurrentBar.Count() - 1;
                //Deletes the curves that will not be used anymore
                while (curCurrentBarCurve != iCurCurrentBarCurve && CurrentBar.Count > 0)
                {
                    CurrentBar.RemoveAt(iEnd == 0 ? 0 : CurrentBar.Count() - 1);
                    curCurrentBarCurve += iIteratorSense;
                }

                // Example: lengths 2 and 3 with a length of 2 remove the first curve, and the bar
                // now starts exactly at the old joint.
                if (DoubleUtils.IsZero(dfPositiveParam))
                {
                    return true;
                }
                curve = CurrentBar[iEnd == 0 ? 0 : CurrentBar.Count - 1];
                double curveLen = curve.Length;
                double newParam = 0;
                if (iEnd == 0)
                {
                    newParam = Math.Abs(dfPositiveParam) / curveLen;
                }
                else
                {
                    newParam = (curveLen - Math.Abs(dfPositiveParam)) / curveLen;
                }
                XYZ newLocNoTrim = curve.Evaluate(newParam, true);
                // A guard against an evaluated point that the curve-membership test rejects, so
                // that DoTrim gets only points on the curve.
                if(!GeomUtils.IsOnCurve(newLocNoTrim,curve))
                {
                    return false;
                }
                return DoTrim(CurrentBar, curve, newLocNoTrim, iEnd, barDiameter);
            }
            return false;
        }

        /// <summary>
        /// Extends one bar end along its outward tangent to the constraint faces, then shifts the
        /// hit point by the total offset. If the shifted point falls behind the current end, the
        /// bar is trimmed back instead through GoBackAndTrim. An empty bar, or a tangent that meets
        /// no face, returns false.
        /// </summary>
        public static bool Extend(ComposedFace Constraint, IList<Curve> CurrentBar, int iEnd, double barDiameter)
        {
            if (CurrentBar.Count <= 0)
            {
                return false;
            }
            Curve curveOrigin = CurrentBar[iEnd == 0 ? 0 : CurrentBar.Count - 1];
            Line teTangentLineAtEnd = curveOrigin.CreateTangentAtEnd(iEnd);

            //More compatible with the original extend, but does not ignore offset consraints
            List<BarIntersection> teOriginalIntersections = getAllIntersections(new List<Curve>() { teTangentLineAtEnd }, Constraint.Faces);

            //computes new param
            if (teOriginalIntersections == null || teOriginalIntersections.Count == 0)
            {
                return false;
            }

            // When several faces are hit, ResultComparer orders them for this bar and end.
            BarIntersection BestOriginalIntersection = GetBestIntersection(teOriginalIntersections, CurrentBar, iEnd);

            XYZ ptBestOriginalIntersection = BestOriginalIntersection.GetWCSPoint();
            double TotalOffset = BestOriginalIntersection.ComputeTotalOffset(CurrentBar, teTangentLineAtEnd, Constraint.Offset, iEnd);

            // The tangent direction points outward, so a positive offset moves the target further
            // out and a negative one moves it back toward the bar.
            Transform trfMove = Transform.CreateTranslation(teTangentLineAtEnd.Direction * TotalOffset);
            XYZ vLocFinal = trfMove.OfPoint(ptBestOriginalIntersection);

            if (vLocFinal.IsAlmostEqualTo(curveOrigin.GetEndPoint(iEnd)))
            {
                return true;
            }
            IntersectionResult crossedParam = teTangentLineAtEnd.Project(vLocFinal);
            // A negative projection parameter means the target lies behind the end, inside the
            // bar. Its magnitude is the length GoBackAndTrim walks back.
            if (crossedParam.Parameter < 0)
            {//Try to go back and trim
                return GoBackAndTrim(CurrentBar, curveOrigin, iEnd, crossedParam.Parameter, TotalOffset, barDiameter);
            }
            ptBestOriginalIntersection = vLocFinal;
            return DoExtend(CurrentBar, curveOrigin, ptBestOriginalIntersection, iEnd, barDiameter);
        }

        /// <summary>
        /// Lengthens the end curve to reach bestPoint. A line is rebuilt up to the point;
        /// useArcResult holds that line despite its name. An arc is continued along its own circle
        /// when the gap is below the diameter-based limit, and otherwise a new straight segment is
        /// added to bridge it. Other curve types return false.
        /// </summary>
        static bool DoExtend(IList<Curve> CurrentBar, Curve curve, XYZ bestPoint, int iEnd, double barDiameter)
        {
            Curve lineResult = null;
            Curve useArcResult = null;
            double newCurveLength = 0;
            if (curve is Line)
            {
                try
                {
                    newCurveLength = iEnd == 0 ? bestPoint.DistanceTo(curve.GetEndPoint(1)) : bestPoint.DistanceTo(curve.GetEndPoint(0));
                    useArcResult = iEnd == 0 ? Line.CreateBound(bestPoint, curve.GetEndPoint(1)) : Line.CreateBound(curve.GetEndPoint(0), bestPoint);
                }
                catch
                {
                    // A line too short to build is removed from the bar end, with no check on how
                    // many curves remain.
                    if (newCurveLength < DoubleUtils.ShortCurveLenghtTollerance
                    || DoubleUtils.AreEqual(DoubleUtils.ShortCurveLenghtTollerance, newCurveLength))
                    {
                        CurrentBar.RemoveAt(iEnd == 0 ? 0 : CurrentBar.Count() - 1);
                        return true;
                    }
                    return false;
                }
            }
            else if (curve is Arc)
            {
                try
                {
                    // For an arc, the gap is measured from the end being extended.
                    newCurveLength = (iEnd == 0 ? bestPoint.DistanceTo(curve.GetEndPoint(0)) : bestPoint.DistanceTo(curve.GetEndPoint(1)));
                    if (newCurveLength < DoubleUtils.GetExtendedCurveLengthDiameterMultiplier() * barDiameter)
                    {
                        Arc arc = curve as Arc;
                        double dfCurrentStartParameter = curve.GetEndParameter(0);
                        double dfCurrrentEndParameter = curve.GetEndParameter(1);

                        double dfCurrentCurveLenghtPlusIntersection = curve.Length + newCurveLength;
                        // Dividing length by radius gives the arc's sweep angle after the
                        // extension. Example: an arc of length π and radius 2 with a gap of 1
                        // sweeps (π + 1) / 2 radians, and the moved endpoint sits that many
                        // radians from the kept end. Unnormalized arc parameters are angles, which
                        // is why Evaluate is called with false.
                        double dfCurrentCurveLenghtPlusIntersectionRatio = dfCurrentCurveLenghtPlusIntersection / arc.Radius;
                        double dfNewParameter = iEnd == 0 ? (dfCurrrentEndParameter - dfCurrentCurveLenghtPlusIntersectionRatio) : (dfCurrentStartParameter + dfCurrentCurveLenghtPlusIntersectionRatio);
                        XYZ vNewLocation = curve.Evaluate(dfNewParameter, false);
                        // The three-point arc goes through the new end, the kept end, and the old
                        // arc's middle, so it stays on the same circle.
                        useArcResult = iEnd == 0 ? Arc.Create(vNewLocation, curve.GetEndPoint(1), curve.Evaluate(0.5, true)) : Arc.Create(curve.GetEndPoint(0), vNewLocation, curve.Evaluate(0.5, true));
                    }
                    else
                    {
                        // The gap is too long to continue the arc, so a separate line from the
                        // arc's end to bestPoint is added next to it.
                        lineResult = iEnd == 0 ? Line.CreateBound(bestPoint, curve.GetEndPoint(0)) : Line.CreateBound(curve.GetEndPoint(1), bestPoint);
                    }
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            // A new line is inserted before the first curve or after the last one. A rebuilt curve
            // instead replaces the end curve in place.
            int idToManipulate = iEnd == 0 ? 0 : CurrentBar.Count();
            if (lineResult != null)
            {
                CurrentBar.Insert(idToManipulate, lineResult);
                return true;
            }
            else
            {
                idToManipulate = iEnd == 0 ? 0 : CurrentBar.Count() - 1;

                if (useArcResult != null)
                {
                    CurrentBar.RemoveAt(idToManipulate);
                    CurrentBar.Insert(idToManipulate, useArcResult);
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Collects every face intersection for every curve. Returns null, never an empty list,
        /// when the input is missing or nothing is hit, so callers must test for null.
        /// </summary>
        static List<BarIntersection> getAllIntersections(IList<Curve> curves, IList<FreeFormFace> faces)
        {
            if (curves == null || curves.Count == 0 || faces == null || faces.Count == 0)
            {
                return null;
            }
            //every curve vs surface!
            List<BarIntersection> OriginalIntersections = new List<BarIntersection>();
            for (int i = 0; i < curves.Count; i++)
            {
                foreach (FreeFormFace face in faces)
                {
                    List<BarIntersection> currentExtendIntersections = face.getBarIntersections(curves[i]);
                    OriginalIntersections.AddRange(currentExtendIntersections.ToList());
                }
            }

            if (OriginalIntersections.Count != 0)
            {
                return OriginalIntersections;
            }
            return null;
        }   

        /// <summary>
        /// With a single intersection, no sorting is done. Otherwise the first element of a
        /// ResultComparer-sorted copy is returned, and the caller's list keeps its order. An empty
        /// list would throw at First.
        /// </summary>
        static BarIntersection GetBestIntersection(List<BarIntersection> originalIntersections, IList<Curve> curves, int iEnd)
        {
            if (originalIntersections.Count == 1)
            {
                return originalIntersections.First();
            }

            ResultComparer myComparer = new ResultComparer(curves, iEnd);
            List<BarIntersection> originalIntersectionsOrdered = new List<BarIntersection>(originalIntersections);
            originalIntersectionsOrdered.Sort(myComparer);
            return originalIntersectionsOrdered.First();
        }

        /// <summary>
        /// Finds the start and end face intersections along the bar and settles points that both
        /// sets share. Among the valid pairs, it returns the one whose nearer side is farthest from
        /// its bar end, breaking ties by the farther side. Returns null when no pair exists.
        /// </summary>
        static BarIntersectionPair computeBestBarIntersectionPair(IList<Curve> bar, IList<FreeFormFace> startConstraints, IList<FreeFormFace> endConstraints)
        {
            List<BarIntersection> startIntersections = new List<BarIntersection>();
            XyzEqualityComparer xyzComparer;
            if (startConstraints != null && startConstraints.Count > 0)
            {
                startIntersections = getAllIntersections(bar, startConstraints);
            }

            List<BarIntersection> endIntersections = new List<BarIntersection>();
            if (endConstraints != null && endConstraints.Count > 0)
            {
                endIntersections = getAllIntersections(bar, endConstraints);
            }

            if (startIntersections != null && startIntersections.Count > 0 && endIntersections != null && endIntersections.Count > 0)
            {
                xyzComparer = new XyzEqualityComparer();                                                                          
                // Shared points are matched by their world coordinates through
                // XyzEqualityComparer.
                List<BarIntersection> commonIntersections = startIntersections.Where(xx => endIntersections.Select(yy => yy.WCSPoint).Contains(xx.WCSPoint, xyzComparer)).ToList();
                if (commonIntersections.Count() > 0)
                {
                    foreach (BarIntersection commonIntersection in commonIntersections)
                    {
                        double rebarTotalLength = bar.Sum(xx => xx.Length);
                        // A shared point is given to the end it is nearer to. Example: on a bar of
                        // length 10, a point 3 from the start is 7 from the end, so the end-side
                        // copy measured at 7 is removed and the start keeps it. A point exactly in
                        // the middle is removed from the start set only.
                        double startDistance = CurveUtils.distanceAlongSuccesiveCurvesBetweenPoints(bar, commonIntersection.WCSPoint, commonIntersection.CurveIndex(bar), 0);
                        double endDistance = rebarTotalLength - startDistance;
                        if (DoubleUtils.AreEqual(startDistance, endDistance, DoubleUtils.GetTolerance()))
                        {
                            startIntersections.RemoveAll(xx => xx.WCSPoint.IsAlmostEqualTo(commonIntersection.WCSPoint, DoubleUtils.GetTolerance()));
                        }
                        else
                        {
                            double maxLength = DoubleUtils.Max(startDistance, endDistance, 1e-09); 
                            startIntersections.RemoveAll(xx => xx.WCSPoint.IsAlmostEqualTo(commonIntersection.WCSPoint) && DoubleUtils.AreEqual(CurveUtils.distanceAlongSuccesiveCurvesBetweenPoints(bar, xx.WCSPoint, xx.CurveIndex(bar), 0), maxLength, 1e-09));
                            endIntersections.RemoveAll(xx => xx.WCSPoint.IsAlmostEqualTo(commonIntersection.WCSPoint) && DoubleUtils.AreEqual(CurveUtils.distanceAlongSuccesiveCurvesBetweenPoints(bar, xx.WCSPoint, xx.CurveIndex(bar),1), maxLength, 1e-09));
                        }
                    }
                }
            }

            // Distances are measured with argument 0 from the start and with argument 1 from the
            // end, as the sum test in getAllValidIntersectionPairs assumes.
            List<BarIntersectionPair> fullIntersections = getAllValidIntersectionPairs(bar, startIntersections, endIntersections);
            if (fullIntersections != null && fullIntersections.Count > 0)
            {
                // Example: pairs with distances (2, 3) and (1, 5) have smaller sides 2 and 1, so
                // (2, 3) wins. A one-sided pair counts 0 for its missing side, so any pair with
                // two positive distances beats it.
                double maxMinStartEndDistance = fullIntersections.Max(xx => DoubleUtils.Min(xx.StartDistance, xx.EndDistance, 1e-09));
                return fullIntersections.Where(xx => DoubleUtils.AreEqual(DoubleUtils.Min(xx.StartDistance, xx.EndDistance, 1e-09), maxMinStartEndDistance, DoubleUtils.GetTolerance())).OrderByDescending(xx => DoubleUtils.Max(xx.StartDistance, xx.EndDistance, 1e-09)).First();
            }

            return null;
        }

        /// <summary>
        /// Builds candidate pairs. A start point and an end point whose distances sum to less than
        /// the bar's length form a full pair. Points at the same spot along the bar keep only one
        /// side. Combinations that overlap, with a sum above the length, are dropped. Returns null
        /// when neither set has intersections.
        /// </summary>
        static List<BarIntersectionPair> getAllValidIntersectionPairs(IList<Curve> bar, List<BarIntersection> startIntersections, List<BarIntersection> endIntersections)
        {
            bool hasIntersectionS = startIntersections != null && startIntersections.Count > 0;
            bool hasIntersectionE = endIntersections != null && endIntersections.Count > 0;

            if (!hasIntersectionS && !hasIntersectionE)
            {
                return null;
            }

            List<BarIntersectionPair> barIntersectionPair = new List<BarIntersectionPair>();
            if (hasIntersectionS && hasIntersectionE)
            {
                double barTotalLength = bar.Sum(xx => xx.Length);
                foreach (BarIntersection startIntersection in startIntersections)
                {
                    double distanceStart = CurveUtils.distanceAlongSuccesiveCurvesBetweenPoints(bar, startIntersection.WCSPoint, startIntersection.CurveIndex(bar), 0);
                    foreach (BarIntersection endIntersection in endIntersections)
                    {
                        double distanceEnd = CurveUtils.distanceAlongSuccesiveCurvesBetweenPoints(bar, endIntersection.WCSPoint, endIntersection.CurveIndex(bar), 1);
                        // When the distances add up to the bar length, both points sit at the same
                        // spot. The nearer side is kept, and the end side is kept on a tie.
                        // Example: on length 10, distances 4 and 6 keep only the start.
                        if (DoubleUtils.AreEqual(distanceStart + distanceEnd, barTotalLength, DoubleUtils.GetTolerance()))
                        {
                            if(DoubleUtils.AreEqual(distanceStart, distanceEnd, DoubleUtils.GetTolerance()))
                            {
                                barIntersectionPair.Add(new BarIntersectionPair(null, 0, endIntersection, distanceEnd));
                            }
                            else if (DoubleUtils.Min(distanceStart, distanceEnd, 1e-09) == distanceStart)
                            {
                                barIntersectionPair.Add(new BarIntersectionPair(startIntersection, distanceStart, null, 0));
                            }
                            else
                            {
                                barIntersectionPair.Add(new BarIntersectionPair(null, 0, endIntersection, distanceEnd));
                            }
                        }
                        else if (distanceStart + distanceEnd < barTotalLength)
                        {
                            // Example: on length 10, a start at 2 and an end 3 from the bar end
                            // sum to 5, which leaves 5 of bar between them, so both sides form a
                            // pair.
                            barIntersectionPair.Add(new BarIntersectionPair(startIntersection, distanceStart, endIntersection, distanceEnd));
                        }
                    }
                }
            }

            // A single full pair is returned alone. Otherwise every start and end intersection is
            // also added as a one-sided candidate, so an end can still be resolved when no full
            // pair fits.
            if (barIntersectionPair.Count == 1 && barIntersectionPair.First().StartIntersection != null && barIntersectionPair.First().EndIntersection != null)
            {
                return barIntersectionPair;
            }

            if (hasIntersectionS)
            {
                foreach (BarIntersection startIntersection in startIntersections)
                {
                    if (startIntersection != null)
                    {
                        double distanceStart = CurveUtils.distanceAlongSuccesiveCurvesBetweenPoints(bar, startIntersection.WCSPoint, startIntersection.CurveIndex(bar), 0);
                        barIntersectionPair.Add(new BarIntersectionPair(startIntersection, distanceStart, null, 0));
                    }
                }
            }
            if (hasIntersectionE)
            {
                foreach (BarIntersection endIntersection in endIntersections)
                {
                    if (endIntersection != null)
                    {
                        double distanceEnd = CurveUtils.distanceAlongSuccesiveCurvesBetweenPoints(bar, endIntersection.WCSPoint, endIntersection.CurveIndex(bar), 1);
                        barIntersectionPair.Add(new BarIntersectionPair(null, 0, endIntersection, distanceEnd));
                    }
                }
            }

            if (barIntersectionPair.Count != 0)
            {
                return barIntersectionPair;
            }

            return null;
        }
    }
}

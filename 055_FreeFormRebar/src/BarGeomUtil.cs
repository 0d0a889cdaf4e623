/*
 * Static geometry helpers for free-form rebar in Revit, where a bar is an ordered list of
 * IntersectionInfo segments whose CurveTrf curves run from the bar's start (index 0, end 0) to its
 * end (last index, end 1). One group settles bar orientation: KeepDirectionForFirstBar reads the
 * existing bars and their reversal flag, and AlignBars reverses an end bar when pairing its ends
 * crosswise with a start bar's ends gives the shorter total distance. Another group reshapes bar
 * ends: DoTrim and DoExtend rebuild the line or arc at one end so it reaches a target point, and
 * FindSelfIntersection and IntersectLoops find those points. StitchMultipleLoops orders open loop
 * ends with SortLoopsAsEnclosing, joins adjacent pairs through MergeLoops and AssimilateLoop, and
 * hands the result to StitchSingleLoop to close it. Most of these methods report failure as false
 * rather than throwing, and several catch every exception.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Linq;
using System.Collections.Generic;

namespace FreeFormRebar
{
    /// <summary>
    /// Holds no state; every method works on the lists and Revit objects passed in, and many of
    /// them edit the passed bar lists in place, so a false result can come after some edits were
    /// already made.
    /// </summary>
    public class BarGeomUtil
    {
        /// <summary>
        /// Fills OldBar with the curves of every bar in the update data and returns the reversal
        /// flag to keep for the first bar. OldBar ends as null when there are no bars, or when the
        /// first bar has no curves or zero total length. The result is false when there are no bars
        /// or the host is mirrored, and updater.IsReversed otherwise.
        /// </summary>
        public static bool KeepDirectionForFirstBar(RebarCurvesData data, ref IList<IList<Curve>> OldBar)
        {
            // An existing caller list is cleared rather than replaced, so the caller's original
            // list object is emptied even when OldBar is later set to null.
            if (OldBar == null)
            {
                OldBar = new List<IList<Curve>>();
            }
            else
            {
                OldBar.Clear();
            }

            RebarUpdateCurvesData updater = data.GetRebarUpdateCurvesData();
            if (updater.GetNumberOfBars() <= 0)
            {
                // No bars yet: no previous bar, null as for an empty first bar.
                OldBar = null;
                return false;
            }

            // One entry per bar, in bar order, so OldBar[0] is the first bar.
            for (int i = 0; i < updater.GetNumberOfBars(); i++)
            {
                OldBar.Add(updater.GetBarGeometry(i));
            }

            // The checks short-circuit left to right, so OldBar[0] is read only when the list has
            // entries, and the length is summed only when the first bar has curves.
            if (OldBar.Count == 0 || OldBar[0].Count == 0 || FreeFormCurveUtils.GetTotalLenght(OldBar[0]) == 0)
            {
                // A degenerate first bar is reported as no previous bar, but the method still goes
                // on to return the reversal flag.
                OldBar = null;
            }

            // If you mirror a rebar instance, the direction needs to stay the same.
            if (updater.HostMirrored) return false;
            // Without mirroring, the stored reversal state of the update data is passed back
            // unchanged.
            return updater.IsReversed;
        }

        //! 0 - vectors are not parallel, 1 - vectors are in the same direction, -1 vectors are in opposite direction
        public static int vecsAreParallel(XYZ a, XYZ b)
        {
            // val equals dot²/(|a|²|b|²), the squared cosine of the angle, so it accepts both
            // directions without square roots; for a=(1,0,0) and b=(-2,0,0): a2=1, b2=4, dot=-2,
            // val=(-2/1)*(-2/4)=1, which passes, and the negative dot gives -1.
            double eps = DoubleUtils.GetTolerance() * DoubleUtils.GetTolerance();
            double a2, b2;
            // A vector whose squared length is below the squared tolerance counts as not parallel
            // to anything. b2 is computed only when a passes, and both are set whenever execution
            // reaches the dot product.
            if ((a2 = a.DotProduct(a)) < eps || (b2 = b.DotProduct(b)) < eps)
                return 0;

            double dot = a.DotProduct(b);
            double val = dot / a2 * (dot / b2);
            // val < 1 − eps² is the same as sin²θ > eps², so vectors count as parallel when the
            // sine of their angle is within the Revit angle tolerance.
            if (val < 1 - DoubleUtils.GetRevitAngleEps() * DoubleUtils.GetRevitAngleEps())
            {
                return 0;
            }

            // The sign of the dot product separates the same direction (1) from the opposite
            // direction (-1).
            return dot > 0 ? 1 : -1;
        }

        /// <summary>
        /// Decides whether endRebarCurves must be reversed to run the same way as startRebarCurves.
        /// When it must, the ref list is replaced with a reversed copy and the result is true;
        /// false means no change, or a null or empty input.
        /// </summary>
        public static bool AlignBars(List<IntersectionInfo> startRebarCurves, ref List<IntersectionInfo> endRebarCurves)
        {
            if (startRebarCurves == null || endRebarCurves == null || startRebarCurves.Count == 0 || endRebarCurves.Count == 0)
            {
                return false;
            }

            // start, end, start2, end2
            XYZ[] endPoints = new XYZ[] { startRebarCurves[0].CurveTrf.GetEndPoint(0), startRebarCurves[startRebarCurves.Count - 1].CurveTrf.GetEndPoint(1),
            endRebarCurves[0].CurveTrf.GetEndPoint(0), endRebarCurves[endRebarCurves.Count-1].CurveTrf.GetEndPoint(1) };

            // dist1 pairs start with start and end with end, and dist2 pairs them crosswise. For a
            // start bar (0,0)→(10,0) and an end bar (10,1)→(0,1), dist1 ≈ 10.05+10.05 = 20.1 and
            // dist2 = 1+1 = 2, so the end bar is reversed.
            double dist1 = endPoints[0].DistanceTo(endPoints[2]) + endPoints[1].DistanceTo(endPoints[3]);
            double dist2 = endPoints[0].DistanceTo(endPoints[3]) + endPoints[1].DistanceTo(endPoints[2]);

            // Reverse only when the straight pairing is clearly longer than the crossed one.
            if (!DoubleUtils.IsLessOrAlmostEqual(dist1, dist2, 1e-09))
            {
                endRebarCurves = IntersectionInfoUtils.GetReversedCurves(endRebarCurves);
                return true;
            }

            // Here dist1 is at most dist2; a clear difference means the current orientation
            // already matches.
            if (!DoubleUtils.AreEqual(dist1, dist2, 1e-09))
            {
                return false;
            }

            // Equal sums arise, for example, when a start bar's two ends coincide as on a closed
            // loop, since both pairings then measure the same distances; moving the start bar's
            // ends 1 mm inward along its curves breaks the tie.
            double _OneMmTolerance = DoubleUtils.GetOneMmTolerance();
            return TrimCurvesAndAlignBars(startRebarCurves, ref endRebarCurves, _OneMmTolerance);
        }

        //! can only extend/detect self intersections of lines and arcs
        public static bool DoExtend(IList<IntersectionInfo> CurrentBar, Curve curve, XYZ bestPoint, int iEnd, double barDiameter, ref int intersectionIdx)
        {
            // Makes end iEnd of CurrentBar reach bestPoint, where curve is the segment currently
            // at that end. A line end segment is rebuilt from its far endpoint to bestPoint. An
            // arc is either lengthened along its circle when bestPoint is within the
            // diameter-based limit, or kept and followed by a new straight segment to bestPoint.
            // Returns false for other curve types or when geometry creation fails, except that a
            // failing line whose new length is within the short-curve tolerance is dropped
            // instead.
            Curve lineToReplace = null;
            // arcToReplace also holds the rebuilt line in the line branch; either way it means
            // replace the end segment in place, whereas lineToReplace means insert an extra
            // segment.
            Curve arcToReplace = null;
            double length = 0;
            if (curve is Line)
            {
                try
                {
                    // length is set before CreateBound so the catch block sees it; a line too
                    // short for Revit to build throws and ends up there.
                    length = iEnd == 0 ? bestPoint.DistanceTo(curve.GetEndPoint(1)) : bestPoint.DistanceTo(curve.GetEndPoint(0));
                    arcToReplace = iEnd == 0 ? Line.CreateBound(bestPoint, curve.GetEndPoint(1)) : Line.CreateBound(curve.GetEndPoint(0), bestPoint);
                }
                catch
                {
                    // A replacement at or below the short-curve tolerance is treated as vanishing,
                    // so the whole end segment is removed and the bar counts as extended.
                    if (length < DoubleUtils.ShortCurveLenghtTollerance || DoubleUtils.AreEqual(DoubleUtils.ShortCurveLenghtTollerance, length, 1e-09))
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
                    // For arcs, length is the straight distance from bestPoint to the near end,
                    // the end being extended, unlike the line branch, which measures to the far
                    // end.
                    length = iEnd == 0 ? bestPoint.DistanceTo(curve.GetEndPoint(0)) : bestPoint.DistanceTo(curve.GetEndPoint(1));
                    // Only a gap shorter than the multiplier times the bar diameter is bridged by
                    // growing the arc; longer gaps get a straight line instead.
                    if (length < DoubleUtils.GetExtendedCurveLengthDiameterMultiplier() * barDiameter)
                    {
                        Arc arc = curve as Arc;
                        double a = curve.GetEndParameter(0);
                        double b = curve.GetEndParameter(1);
                        // The chord distance is added as extra arc length, turned into an angle
                        // through the radius and laid off from the fixed end's parameter. With
                        // parameters 0 to π/2, radius 2 (length π) and a gap of 0.2 at end 1,
                        // angle = (π+0.2)/2, so the new end parameter lies 0.1 rad beyond π/2.
                        double arcLength = curve.Length + length;
                        double angle = arcLength / arc.Radius;
                        double newB = iEnd == 0 ? b - angle : a + angle;
                        XYZ newEndPoint = curve.Evaluate(newB, false);
                        // The rebuilt arc passes through the old arc's midpoint (normalized
                        // parameter 0.5), which keeps it on the same circle and side.
                        arcToReplace = iEnd == 0 ? Arc.Create(newEndPoint, curve.GetEndPoint(1), curve.Evaluate(0.5, true)) : Arc.Create(curve.GetEndPoint(0), newEndPoint, curve.Evaluate(0.5, true));
                    }
                    else
                    {
                        // The new line runs in the bar's direction: from bestPoint into the arc's
                        // start at end 0, or out of the arc's end to bestPoint at end 1.
                        lineToReplace = iEnd == 0 ? Line.CreateBound(bestPoint, curve.GetEndPoint(0)) : Line.CreateBound(curve.GetEndPoint(1), bestPoint);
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

            // Insertion index 0 puts a new segment before the first one; Count appends it after
            // the last.
            int insIdx = iEnd == 0 ? 0 : (CurrentBar.Count());

            if (lineToReplace != null)
            {
                // The inserted line borrows both faces of the segment it is attached to.
                FreeFormFace firstFace = CurrentBar[iEnd == 0 ? 0 : CurrentBar.Count() - 1].FirstFace;
                FreeFormFace lastFace = CurrentBar[iEnd == 0 ? 0 : CurrentBar.Count() - 1].SecondFace;
                CurrentBar.Insert(insIdx, new IntersectionInfo(firstFace, lastFace, lineToReplace));
                // Inserting at or before the caller's tracked segment shifts that segment up by
                // one, so an intersectionIdx of 0 with an insert at 0 becomes 1; -1 means nothing
                // is tracked.
                if (intersectionIdx >= 0 && insIdx <= intersectionIdx)
                {
                    intersectionIdx = intersectionIdx + 1;
                }
                return true;
            }

            // Replacement happens at the existing end segment, index 0 or Count-1, which is
            // removed and reinserted at the same place with the same faces.
            insIdx = iEnd == 0 ? 0 : (CurrentBar.Count() - 1);
            if (arcToReplace != null)
            {
                FreeFormFace firstFace = CurrentBar[insIdx].FirstFace;
                FreeFormFace lastFace = CurrentBar[insIdx].SecondFace;
                CurrentBar.RemoveAt(insIdx);
                CurrentBar.Insert(insIdx, new IntersectionInfo(firstFace, lastFace, arcToReplace));
                return true;
            }

            return false;
        }

        //! can only trim/calculate intersection of lines or arcs with themselves
        public static bool DoTrim(IList<IntersectionInfo> CurrentBar, Curve curve, XYZ bestPoint, int iEnd, double barDiameter)
        {
            // Shortens end iEnd of CurrentBar so it stops at bestPoint, where curve is the current
            // end segment; only lines and arcs are handled, and anything else returns false. A
            // trim that leaves a short piece colinear with its neighbour is first retried as
            // dropping that piece and extending the neighbour to bestPoint; otherwise the end
            // segment is replaced with the trimmed curve. If building the curve throws, an end
            // piece within the short-curve tolerance is removed and true is returned.
            Curve newCurve = null;
            double length = 0;
            try
            {
                if (curve is Line)
                {
                    // The kept part runs from bestPoint to the far end at end 0, or from the start
                    // to bestPoint at end 1, so the bar's direction is preserved.
                    length = iEnd == 0 ? bestPoint.DistanceTo(curve.GetEndPoint(1)) : bestPoint.DistanceTo(curve.GetEndPoint(0));
                    newCurve = iEnd == 0 ? Line.CreateBound(bestPoint, curve.GetEndPoint(1)) : Line.CreateBound(curve.GetEndPoint(0), bestPoint);
                }
                else if (curve is Arc)
                {
                    // Project places bestPoint on the arc; a null projection fails the trim.
                    var data = curve.Project(bestPoint);
                    if (data != null)
                    {
                        double normPar = (curve as Arc).ComputeNormalizedParameter(data.Parameter);
                        double middlePar = 0;
                        if (iEnd == 0)
                        {
                            // The new arc's through-point is halfway, in normalized parameter,
                            // between bestPoint and the kept end: with bestPoint at 0.4, the
                            // middle is 0.7 for end 0 and 0.2 for end 1.
                            middlePar = (1.0 + normPar) / 2.0;
                        }
                        else
                        {
                            middlePar = normPar / 2.0;
                        }
                        XYZ middlePnt = curve.Evaluate(middlePar, true);
                        if (iEnd == 0)
                        {
                            // length is two chords via the middle point, an estimate read only by
                            // the catch block if Arc.Create throws.
                            length = bestPoint.DistanceTo(middlePnt) + middlePnt.DistanceTo(curve.GetEndPoint(1));
                            newCurve = Arc.Create(bestPoint, curve.GetEndPoint(1), middlePnt);
                        }
                        else
                        {
                            length = bestPoint.DistanceTo(middlePnt) + middlePnt.DistanceTo(curve.GetEndPoint(0));
                            newCurve = Arc.Create(curve.GetEndPoint(0), bestPoint, middlePnt);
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
                // As in DoExtend, a failing piece at or below the short-curve tolerance is removed
                // entirely and counts as trimmed.
                if (length < DoubleUtils.ShortCurveLenghtTollerance || DoubleUtils.AreEqual(DoubleUtils.ShortCurveLenghtTollerance, length, 1e-09))
                {
                    CurrentBar.RemoveAt(iEnd == 0 ? 0 : CurrentBar.Count() - 1);
                    return true;
                }

                return false;
            }


            if (newCurve != null)
            {
                // A trimmed piece shorter than the diameter-based limit gets a second look, but
                // only when a neighbouring segment exists to take over.
                if (newCurve.ApproximateLength < DoubleUtils.GetExtendedCurveLengthDiameterMultiplier() * barDiameter && CurrentBar.Count > 1)
                {
                    // firstC is the neighbour's tangent where it meets this segment's kept end
                    // (the neighbour's start at end 0, its end at end 1), and secondC is the old
                    // segment's tangent at that same joint. Colinear tangents mean the neighbour
                    // can simply run on to bestPoint.
                    XYZ firstC = iEnd == 0 ? CurrentBar.ElementAt(1).CurveTrf.ComputeDerivatives(iEnd, true).BasisX.Normalize() : CurrentBar.ElementAt(CurrentBar.Count - 2).CurveTrf.ComputeDerivatives(iEnd, true).BasisX.Normalize();
                    XYZ secondC = curve.ComputeDerivatives(1 - iEnd, true).BasisX.Normalize();

                    if (FreeFormCurveUtils.AreVecsAlmostColinear(secondC, firstC))
                    {
                        // A shallow copy keeps the original segments so the list can be restored
                        // in place, because callers keep using the same CurrentBar object.
                        IList<IntersectionInfo> barForRestore = new List<IntersectionInfo>(CurrentBar);
                        CurrentBar.RemoveAt(iEnd == 0 ? 0 : CurrentBar.Count - 1);  // we do not wish to extend this end
                        int _ = -1;
                        // The neighbour is now the end segment; index shifts are not tracked here,
                        // so a discarded local receives them.
                        var isExt = DoExtend(CurrentBar, iEnd == 0 ? CurrentBar.ElementAt(0).CurveTrf : CurrentBar.ElementAt(CurrentBar.Count - 1).CurveTrf, bestPoint, iEnd, barDiameter, ref _);
                        if (isExt)
                        {
                            // newCurve's iEnd endpoint is bestPoint, so the extension is accepted
                            // only when the neighbour's new end lands within DoubleUtils.Min of 5
                            // mm and a quarter of the diameter from it.
                            if (DoubleUtils.IsLessOrAlmostEqual(newCurve.GetEndPoint(iEnd).DistanceTo(iEnd == 0 ? CurrentBar.ElementAt(0).CurveTrf.GetEndPoint(iEnd) : CurrentBar.ElementAt(CurrentBar.Count - 1).CurveTrf.GetEndPoint(iEnd)), DoubleUtils.Min(DoubleUtils.GetFiveMillimetersTolerance(), 0.25 * barDiameter, 1e-09), 1e-09))
                            {
                                return true;
                            }
                        }
                        // Otherwise the removal and extension are undone, and control falls
                        // through to the ordinary trim.
                        CurrentBar.Clear();
                        foreach (var elemp in barForRestore)
                        {
                            CurrentBar.Add(elemp);
                        }
                    }
                }

                // Ordinary trim: the end segment is swapped for newCurve with the same faces.
                // After the removal, Count equals the old last index, so the insert lands where
                // the segment was.
                FreeFormFace firstFace = CurrentBar[iEnd == 0 ? 0 : CurrentBar.Count() - 1].FirstFace;
                FreeFormFace lastFace = CurrentBar[iEnd == 0 ? 0 : CurrentBar.Count() - 1].SecondFace;
                CurrentBar.RemoveAt(iEnd == 0 ? 0 : CurrentBar.Count() - 1);
                CurrentBar.Insert(iEnd == 0 ? 0 : CurrentBar.Count(), new IntersectionInfo(firstFace, lastFace, newCurve));
                return true;
            }

            return false;
        }

        //! can only detect self intersections of lines and arcs
        public static bool FindSelfIntersection(IList<IntersectionInfo> bar, int iEnd, Curve ray, bool bRayIsOnEnd, out XYZ intPoint, out int intersectionIndex)
        {
            // Looks for the single point where ray meets bar, walking segments from end iEnd
            // toward the other end and keeping only hits whose parameter on ray is not negative. A
            // segment giving more than one such hit, or a second segment giving any, fails the
            // search, so success means exactly one hit, returned with its segment index. With
            // bRayIsOnEnd, the end segment from which the ray starts is skipped.
            int firstIdx = iEnd == 0 ? (bRayIsOnEnd ? 1 : 0) : (bRayIsOnEnd ? bar.Count - 2 : bar.Count - 1);
            // lastIdx is one step past the far end in the walk direction: Count when going up from
            // 0, -1 when going down.
            int lastIdx = iEnd == 0 ? bar.Count : -1;
            int inc = iEnd == 0 ? 1 : -1;

            // Values returned on failure: the origin and -1.
            intPoint = new XYZ();
            intersectionIndex = -1;

            bool bFound = false;
            for (int i = firstIdx; i != lastIdx; i += inc)
            {
                IntersectionResultArray results;
                var res = bar[i].CurveTrf.Intersect(ray, out results);
                if (res == SetComparisonResult.Overlap)
                {
                    var points = new List<XYZ>();
                    foreach (IntersectionResult result in results)
                    {
                        double parameter = ray.Project(result.XYZPoint).Parameter;
                        // Accepts parameters at or above zero, counting values within 1e-09 of
                        // zero as zero.
                        if (!DoubleUtils.IsLessThan(parameter, 0, 1e-09) || DoubleUtils.IsZero(parameter, 1e-09))
                        {
                            points.Add(result.XYZPoint);
                        }
                    }

                    if (points.Count == 0)
                    {
                        continue;
                    }

                    // Either kind of ambiguity, two hits on one segment or hits on two segments,
                    // makes the result unusable.
                    if (bFound || points.Count > 1)
                    {
                        return false;
                    }

                    bFound = true;
                    intersectionIndex = i;
                    intPoint = points[0];
                }
            }

            return intersectionIndex >= 0;
        }

        /// <summary>
        /// True when the angle from vec1 to vec2 given by angleInRadTo is at most π within
        /// tolerance; IsStirrupConvex compares these results only with one another.
        /// </summary>
        public static bool GetSign(XYZ vec1, XYZ vec2)
        {
            return DoubleUtils.IsLessOrAlmostEqual(vec1.angleInRadTo(vec2), Math.PI, 1e-09);
        }

        public static void RemoveToIdx(IList<IntersectionInfo> bar, int index, int iEnd)
        {
            // Drops segments from end iEnd until the segment that was at index becomes that end;
            // firstIdx is recomputed after each removal because Count changes. With 6 segments,
            // iEnd 1 and index 3, indices 5 and 4 are dropped; with iEnd 0 and index 2, the first
            // two go.
            int firstIdx = iEnd == 0 ? 0 : bar.Count - 1;
            int iterations = Math.Abs(index - firstIdx);

            for (int i = 0; i < iterations; ++i)
            {
                bar.RemoveAt(firstIdx);
                firstIdx = iEnd == 0 ? 0 : bar.Count - 1;
            }
        }

        public static List<IntersectionInfo> GetAproximatedCurves(RebarCurvesData data, List<IntersectionInfo> origBar)
        {
            // Builds a new bar by passing each segment's curve through data. The curve is added as
            // bar geometry, the geometry the data returns at index 0 is read back, and the added
            // geometry is cleared before the next segment so index 0 always refers to the current
            // one. Each returned curve keeps the faces of its source segment, and origBar itself
            // is not modified.
            List<IntersectionInfo> newBar = new List<IntersectionInfo>();
            foreach (var el in origBar)
            {
                data.AddBarGeometry(new List<Curve>() { el.CurveTrf });
                IList<Curve> newLines = data.GetAddedBarGeometry(0);
                foreach (var line in newLines)
                {
                    newBar.Add(new IntersectionInfo(el.FirstFace, el.SecondFace, line));
                }
                data.ClearAllAddedBarGeometry();
            }

            return newBar;
        }

        public static bool CloseLoopWithLine(IList<IntersectionInfo> bar, bool bTangent)
        {
            // Closes bar into a loop. With bTangent false, a line from the bar's end point back to
            // its start point is appended, using the last segment's faces. With bTangent true, the
            // gap is treated as collinear with the end tangents, so straight end segments are
            // absorbed into the closing line. Expects at least one segment, and a bar of a single
            // line returns true unchanged.
            if (bar.Count == 1 && bar[0].CurveTrf is Line)
            {
                return true;
            }

            XYZ start = bar[bar.Count - 1].CurveTrf.GetEndPoint(1);
            XYZ end = bar[0].CurveTrf.GetEndPoint(0);


            if (!bTangent)
            {
                bar.Add(new IntersectionInfo(bar[bar.Count - 1].FirstFace, bar[bar.Count - 1].SecondFace, Line.CreateBound(start, end)));
            }
            else
            {
                IntersectionInfo firstSegment = bar[0];
                IntersectionInfo lastSegment = bar[bar.Count - 1];
                if (firstSegment.CurveTrf is Line)
                {
                    FreeFormFace firstFace = bar[0].FirstFace;
                    FreeFormFace secondFace = bar[0].SecondFace;
                    FreeFormFace firstFaceLastSegm = bar[bar.Count - 1].FirstFace;
                    if (lastSegment.CurveTrf is Line)
                    {
                        // Both end lines and the gap become one line from the last line's start to
                        // the first line's end, appended at the end; it keeps the first segment's
                        // faces and records the last segment's first face as AlternateFace.
                        Line newSegment = Line.CreateBound(bar[bar.Count - 1].CurveTrf.GetEndPoint(0), bar[0].CurveTrf.GetEndPoint(1));
                        bar.RemoveAt(0);
                        bar.RemoveAt(bar.Count - 1);
                        IntersectionInfo elem = new IntersectionInfo(firstFace, secondFace, newSegment);
                        elem.AlternateFace = firstFaceLastSegm;
                        bar.Add(elem);
                    }
                    else if (lastSegment.CurveTrf is Arc)
                    {
                        // Only the first line is absorbed: the new first segment runs from the
                        // arc's end to where the first line ended.
                        Line newSegment = Line.CreateBound(bar[bar.Count - 1].CurveTrf.GetEndPoint(1), bar[0].CurveTrf.GetEndPoint(1));
                        bar.RemoveAt(0);
                        IntersectionInfo elem = new IntersectionInfo(firstFace, secondFace, newSegment);
                        elem.AlternateFace = firstFaceLastSegm;
                        bar.Insert(0, elem);
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (firstSegment.CurveTrf is Arc)
                {
                    FreeFormFace firstFaceLastSegm = bar[bar.Count - 1].FirstFace;
                    FreeFormFace secondFaceLastSegm = bar[bar.Count - 1].SecondFace;
                    FreeFormFace firstFace = bar[0].FirstFace;
                    if (lastSegment.CurveTrf is Line)
                    {
                        // Mirror case: the last line is replaced by one from its own start to the
                        // first arc's start, with the last segment's faces and the arc's first
                        // face as AlternateFace.
                        Line newSegment = Line.CreateBound(bar[bar.Count - 1].CurveTrf.GetEndPoint(0), bar[0].CurveTrf.GetEndPoint(0));
                        bar.RemoveAt(bar.Count - 1);
                        IntersectionInfo elem = new IntersectionInfo(firstFaceLastSegm, secondFaceLastSegm, newSegment);
                        elem.AlternateFace = firstFace;
                        bar.Add(elem);
                    }
                    else if (lastSegment.CurveTrf is Arc)
                    {
                        // Two arcs leave nothing to absorb, so a plain closing line bridges them.
                        IntersectionInfo elem = new IntersectionInfo(firstFaceLastSegm, secondFaceLastSegm, Line.CreateBound(start, end));
                        elem.AlternateFace = firstFace;
                        bar.Add(elem);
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
            return true;
        }

        public static bool StitchSingleLoop(RebarCurvesData data, ref BarData barData, List<IntersectionInfo> bar)
        {
            // Turns an open bar into a closed stirrup and stores it in barData.barSegments.
            // Returns false when the bar is already closed, no single closing point is found, or
            // anything throws. Tangent rays from both ends decide the case: aligned ends are
            // joined by CloseLoopWithLine, rays meeting on the non-negative side of both are
            // extended to the meeting point, and a meeting point on only one ray's side goes to
            // SelfIntersectStirrup.
            try
            {
                if (isClosedLoop(bar))
                {
                    return false;
                }

                double diameter = data.GetRebarUpdateCurvesData().GetBarModelDiameter();
                // The tangent ray at the start serves end 0 and the one at the end serves end 1,
                // both built by TrimExtendUtils.CreateTangentAtEnd.
                Line firstLine = TrimExtendUtils.CreateTangentAtEnd(bar[0].CurveTrf, 0);
                Line secondLine = TrimExtendUtils.CreateTangentAtEnd(bar[bar.Count - 1].CurveTrf, 1);
                XYZ betweenEnds = bar[0].CurveTrf.GetEndPoint(0) - bar[bar.Count - 1].CurveTrf.GetEndPoint(1);
                // Both rays parallel, with the gap between the ends parallel to them as well,
                // means the ends lie on one line, so a straight closing segment continues both.
                if ((vecsAreParallel(firstLine.Direction, secondLine.Direction) != 0 && vecsAreParallel(firstLine.Direction, betweenEnds) != 0))
                {
                    CloseLoopWithLine(bar, true);
                    barData.barSegments = bar;
                    return true;
                }
                else
                {
                    IntersectionResultArray results;
                    if (firstLine.Intersect(secondLine, out results) == SetComparisonResult.Overlap)
                    {
                        if (results.Size == 1)
                        {
                            XYZ interesctionPoint = results.get_Item(0).XYZPoint;
                            IntersectionResult resultFirst = firstLine.Project(interesctionPoint);
                            IntersectionResult resultSecond = secondLine.Project(interesctionPoint);
                            // A non-negative parameter, with zero within 1e-09 included, marks
                            // that end as one that can be extended to the meeting point.
                            bool doExtendFirst = DoubleUtils.IsZero(resultFirst.Parameter, 1e-09) || !DoubleUtils.IsLessThan(resultFirst.Parameter, 0, 1e-09);
                            bool doExtendSecond = DoubleUtils.IsZero(resultSecond.Parameter, 1e-09) || !DoubleUtils.IsLessThan(resultSecond.Parameter, 0, 1e-09);
                            if (!(doExtendFirst || doExtendSecond))
                            {
                                return false;
                            }
                            else if (doExtendFirst && doExtendSecond)
                            {
                                // Rays whose angle is under the extend tolerance are refused
                                // before either end is touched.
                                if (ExtendAngleLimit(firstLine, secondLine))
                                {
                                    return false;
                                }
                                int _ = -1;
                                // The start is extended first, then the end segment, which is at
                                // bar.Count-1 even after an insertion at the start.
                                if (!DoExtend(bar, bar[0].CurveTrf, interesctionPoint, 0, diameter, ref _) || !DoExtend(bar, bar[bar.Count - 1].CurveTrf, interesctionPoint, 1, diameter, ref _))
                                {
                                    return false;
                                }

                                barData.barSegments = bar;
                                return true;
                            }
                            else
                            {
                                // Only one end can reach the meeting point. SelfIntersectStirrup
                                // is tried for end 0 with its ray and, if that is not valid, for
                                // end 1, and the first valid result's Bar is used.
                                var bData = new SelfIntersectStirrup(bar, 0, firstLine, diameter);
                                if (bData.isValid())
                                {
                                    barData.barSegments = bData.Bar;
                                    return true;
                                }

                                var bData2 = new SelfIntersectStirrup(bar, 1, secondLine, diameter);
                                if (bData2.isValid())
                                {
                                    barData.barSegments = bData2.Bar;
                                    return true;
                                }
                            }
                            return false;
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
            }
            catch
            {
                return false;
            }
        }

        public static bool StitchMultipleLoops(RebarCurvesData data, ref BarData barData, List<List<IntersectionInfo>> barGeometries, int mainLoopIndex)
        {
            try
            {
                // Joins several open loops into one bar and closes it. SortLoopsAsEnclosing
                // returns the ends in merge order, and the pairs (0,1), (2,3) and so on are
                // joined; the loop stops before the last pair, which StitchSingleLoop closes. With
                // 3 loops there are 6 ends, merges run for i = 0 and 2, and ends 4 and 5 are
                // closed at the end.
                List<IntersectionInfo> resultLoop = null;
                var loopEnds = SortLoopsAsEnclosing(barGeometries, mainLoopIndex);
                if (loopEnds == null)
                {
                    return false;
                }

                HashSet<int> mergedLoops = new HashSet<int>();
                // Seeding the set with the main loop forces the first merge to involve it;
                // MergeLoops then requires every later pair to touch an already merged loop.
                mergedLoops.Add(mainLoopIndex);
                for (int i = 0; i < loopEnds.Count - 2; i = i + 2)
                {
                    if (!MergeLoops(data, ref resultLoop, barGeometries, i, ref loopEnds, ref mergedLoops))
                    {
                        return false;
                    }
                }

                return StitchSingleLoop(data, ref barData, resultLoop);
            }
            catch 
            {
                return false;
            }
        }

        public static XYZ GetMiddlePntOfLoops(List<List<IntersectionInfo>> barGeometries)
        {
            // Takes the midpoint between the two open ends of each loop and boxes those midpoints.
            // It returns the box centre, projected onto the second face of the first loop's first
            // segment when that projection succeeds, for use as the pivot of the angular sort.
            BoundingBox bb = new BoundingBox();
            foreach (var l in barGeometries)
            {
                bb.AddPoint(GetCenter(l[0].CurveTrf.GetEndPoint(0), l[l.Count - 1].CurveTrf.GetEndPoint(1)));
            }
            XYZ bbCenter = GetCenter(bb.Min, bb.Max);
            XYZ projOnSurface = barGeometries[0][0].SecondFace.ProjectPointOnSurface(bbCenter);
            if (projOnSurface != null)
            {
                return projOnSurface;
            }
            else
            {
                return bbCenter;
            }
        }

        public static List<LoopEnd> SortLoopsAsEnclosing(List<List<IntersectionInfo>> barGeometries, int mainLoopIndex)
        {
            // Returns all loop ends ordered so that each even-odd pair is to be joined and the
            // last pair closes the result. Two loops are handled by distance alone. More loops are
            // sorted by angle around a middle point in the plane of a planar face, corrected where
            // a loop's own two ends would be paired, and rotated so a pair holding a ShouldBeFirst
            // end comes first. Returns null when that face is not planar.
            if (barGeometries.Count == 2)
            {
                List<LoopEnd> loopEnds = new List<LoopEnd>();
                // Ends 0 and 1 are loop 0's start and end; ends 2 and 3 are loop 1's start and
                // end.
                loopEnds.Add(new LoopEnd(0, 0, barGeometries[0][0].CurveTrf.GetEndPoint(0)));
                loopEnds.Add(new LoopEnd(0, 1, barGeometries[0][barGeometries[0].Count - 1].CurveTrf.GetEndPoint(1)));
                loopEnds.Add(new LoopEnd(1, 0, barGeometries[1][0].CurveTrf.GetEndPoint(0)));
                loopEnds.Add(new LoopEnd(1, 1, barGeometries[1][barGeometries[1].Count - 1].CurveTrf.GetEndPoint(1)));
                
                // Parallel means the two connecting vectors of each pairing are parallel, as when
                // all four ends lie on one line.
                bool bAreParallelLines = vecsAreParallel(loopEnds[0].Point - loopEnds[2].Point, loopEnds[1].Point - loopEnds[3].Point) != 0 && vecsAreParallel(loopEnds[0].Point - loopEnds[3].Point, loopEnds[1].Point - loopEnds[2].Point) != 0;
                // dist1 joins start to start and end to end; dist2 joins each start to the other
                // loop's end.
                double dist1 = loopEnds[0].Point.DistanceTo(loopEnds[2].Point) + loopEnds[1].Point.DistanceTo(loopEnds[3].Point);
                double dist2 = loopEnds[0].Point.DistanceTo(loopEnds[3].Point) + loopEnds[1].Point.DistanceTo(loopEnds[2].Point);

                List<LoopEnd> orderedEnds = new List<LoopEnd>();

                if (bAreParallelLines)
                {
                    if (DoubleUtils.AreEqual(dist1, dist2, 1e-09))
                    {
                        // With equal totals, loop 0's start is paired with the farther end of loop
                        // 1. For loop 0 ends (0,0),(1,0) and loop 1 ends (3,0),(2,0), both totals
                        // are 4 and d(0,2)=3 > d(0,3)=2, so the order is (0,0),(3,0),(1,0),(2,0).
                        bool firstGoesSecond = loopEnds[0].Point.DistanceTo(loopEnds[2].Point) > loopEnds[0].Point.DistanceTo(loopEnds[3].Point);
                        orderedEnds.Add(loopEnds[0]);
                        orderedEnds.Add(firstGoesSecond ? loopEnds[2] : loopEnds[3]);
                        orderedEnds.Add(loopEnds[1]);
                        orderedEnds.Add(firstGoesSecond ? loopEnds[3] : loopEnds[2]);
                    }
                    else if (DoubleUtils.IsLessThan(dist1, dist2, 1e-09))
                    {
                        orderedEnds.Add(loopEnds[0]);
                        orderedEnds.Add(loopEnds[2]);
                        orderedEnds.Add(loopEnds[1]);
                        orderedEnds.Add(loopEnds[3]);
                    }
                    else
                    {
                        orderedEnds.Add(loopEnds[0]);
                        orderedEnds.Add(loopEnds[3]);
                        orderedEnds.Add(loopEnds[1]);
                        orderedEnds.Add(loopEnds[2]);
                    }
                }
                else
                {
                    // Otherwise the pairing with the smaller total wins, and a tie goes to the
                    // crossed pairing.
                    bool firstGoesSecond = DoubleUtils.IsLessThan(dist1, dist2, 1e-09);
                    orderedEnds.Add(loopEnds[0]);
                    orderedEnds.Add(loopEnds[firstGoesSecond ? 2 : 3]);
                    orderedEnds.Add(loopEnds[1]);
                    orderedEnds.Add(loopEnds[firstGoesSecond ? 3 : 2]);
                }

                // This branch neither uses mainLoopIndex nor rotates the list.
                return orderedEnds;
            }
            

            XYZ middlePnt = GetMiddlePntOfLoops(barGeometries);


            // The reference direction points from the middle point toward the main loop's
            // midpoint, or toward its start point when the ZeroPoint debug mode is enabled.
            XYZ mainLoopMiddlePnt = DebugModes.isEnabled("ZeroPoint", true) ? barGeometries[mainLoopIndex][0].CurveTrf.GetEndPoint(0) : GetCenter(barGeometries[mainLoopIndex][0].CurveTrf.GetEndPoint(0), barGeometries[mainLoopIndex][barGeometries[mainLoopIndex].Count - 1].CurveTrf.GetEndPoint(1));
            XYZ referencePnt = (mainLoopMiddlePnt - middlePnt).Normalize();

            // The sort plane comes from the second face of the first loop's first segment; a
            // non-planar face gives null, which StitchMultipleLoops treats as failure.
            PlanarFace pl = barGeometries[0][0].SecondFace.Face as PlanarFace;
            if (pl == null)
            {
                return null;
            }
            List<LoopEnd> loopEnds2 = new List<LoopEnd>();
            for (int i = 0; i < barGeometries.Count; i++)
            {
                var currentLoop = barGeometries[i];
                XYZ thisPoint = currentLoop[0].CurveTrf.GetEndPoint(0) - middlePnt;
                // Each end is stored with its angle around the face normal, measured from the
                // reference direction, so sorting by Angle walks the ends around the middle point.
                loopEnds2.Add(new LoopEnd(i, 0, referencePnt.AngleOnPlaneTo(thisPoint, pl.FaceNormal)));
                XYZ thisPoint2 = currentLoop[currentLoop.Count - 1].CurveTrf.GetEndPoint(1) - middlePnt;
                loopEnds2.Add(new LoopEnd(i, 1, referencePnt.AngleOnPlaneTo(thisPoint2, pl.FaceNormal)));
            }
            List<LoopEnd> resultSort = loopEnds2.OrderBy(xx => xx.Angle).ToList();

            // A pair (i, i+1) from one loop would be rejected by MergeLoops. When the ends on both
            // sides of such a pair, wrapping around the list, belong to one other loop, one of
            // those ends is moved across the pair.
            if (resultSort.Count > 2)
            {
                for (int i = 0; i < resultSort.Count - 1; i = i + 2)
                {
                    LoopEnd firstIdx = resultSort[i];
                    LoopEnd secondIdx = resultSort[i + 1];

                    if (firstIdx.LoopIdx == secondIdx.LoopIdx)
                    {
                        int prevIdx = i == 0 ? resultSort.Count - 1 : i - 1;
                        int nextIdx = i == resultSort.Count - 2 ? 0 : i + 2;
                        LoopEnd prevEnd = resultSort[prevIdx];
                        LoopEnd nextEnd = resultSort[nextIdx];
                        if (prevEnd.LoopIdx == nextEnd.LoopIdx)
                        {
                            XYZ p1 = GetCenter(barGeometries[prevEnd.LoopIdx][0].CurveTrf.GetEndPoint(0), barGeometries[prevEnd.LoopIdx][barGeometries[prevEnd.LoopIdx].Count - 1].CurveTrf.GetEndPoint(1));
                            XYZ p2 = GetCenter(barGeometries[firstIdx.LoopIdx][0].CurveTrf.GetEndPoint(0), barGeometries[firstIdx.LoopIdx][barGeometries[firstIdx.LoopIdx].Count - 1].CurveTrf.GetEndPoint(1));
                            // newRP points from this loop's midpoint to the surrounding loop's
                            // midpoint, and angle1 and angle2 measure how far each of this loop's
                            // ends lies from that direction.
                            XYZ newRP = (p1 - p2).Normalize();
                            double angle1 = (GetIndexPoint(barGeometries, firstIdx) - p2).angleInRadTo(newRP);
                            double angle2 = (GetIndexPoint(barGeometries, secondIdx) - p2).angleInRadTo(newRP);
                            if (!DoubleUtils.AreEqual(angle1, angle2, 1e-09))
                            {
                                // When the first end is nearer that direction, the following end
                                // moves to just before the pair; otherwise the preceding end moves
                                // to just after it. Either way the pair is split between the two
                                // loops.
                                if (DoubleUtils.IsLessThan(angle1, angle2, 1e-09))
                                {
                                    LoopEnd newEnd = nextEnd;
                                    resultSort.RemoveAt(nextIdx);
                                    resultSort.Insert(prevIdx + 1, newEnd);
                                }
                                else
                                {
                                    LoopEnd newEnd2 = prevEnd;
                                    resultSort.RemoveAt(prevIdx);
                                    resultSort.Insert(nextIdx == 0 ? resultSort.Count - 1 : nextIdx - 1, newEnd2);
                                }
                            }
                        }


                    }
                }
            }

            // Finds the first adjacent pair from different loops in which either end reports
            // ShouldBeFirst for the main loop; -1 leaves the sorted order as it is.
            int earliestIdx = -1;
            for (int i = 0; i < resultSort.Count - 1; i++)
            {
                if (resultSort[i].ShouldBeFirst(mainLoopIndex) || resultSort[i + 1].ShouldBeFirst(mainLoopIndex))
                {
                    //check they are in different loops
                    if (resultSort[i].LoopIdx != resultSort[i + 1].LoopIdx)
                    {
                        earliestIdx = i;
                        break;
                    }
                }
            }

            // Rotating left by earliestIdx puts that pair at positions 0 and 1; with earliestIdx
            // 3, the first three ends move to the back.
            for (int i = 0; i < earliestIdx; i++)
            {
                LoopEnd tmp = resultSort[0];
                resultSort.RemoveAt(0);
                resultSort.Add(tmp);
            }

            return resultSort;
        }

        public static XYZ GetIndexPoint(List<List<IntersectionInfo>> barGeometries, LoopEnd firstEnd)
        {
            // endIdx 0 gives the loop's start point, and any other value its end point.
            if (firstEnd.endIdx != 0)
            {
                return barGeometries[firstEnd.LoopIdx][barGeometries[firstEnd.LoopIdx].Count - 1].CurveTrf.GetEndPoint(1);
            }

            return barGeometries[firstEnd.LoopIdx][0].CurveTrf.GetEndPoint(0);
        }

        public static bool MergeLoops(RebarCurvesData data, ref List<IntersectionInfo> resLoop, List<List<IntersectionInfo>> barGeometry, int firstEndIndex, ref List<LoopEnd> sortedEnds, ref HashSet<int> mergedLoops)
        {
            // Joins the loop behind one end of pair firstEndIndex onto resLoop. The pair must come
            // from two different loops, at least one already merged, and the merged one becomes
            // firstEnd so the new loop is always attached to resLoop's side. The first call seeds
            // resLoop from the merged loop's curves as returned by GetAproximatedCurves.
            LoopEnd firstEnd = sortedEnds[firstEndIndex];
            LoopEnd secondEnd = sortedEnds[firstEndIndex + 1];
            if (firstEnd.LoopIdx == secondEnd.LoopIdx)
            {
                return false;
            }
            if (!mergedLoops.Contains(firstEnd.LoopIdx))
            {
                if (!mergedLoops.Contains(secondEnd.LoopIdx))
                {
                    return false;
                }
                SwapEnds(ref firstEnd, ref secondEnd);
            }
            if (resLoop == null)
            {
                resLoop = new List<IntersectionInfo>();
                resLoop.AddRange(GetAproximatedCurves(data, barGeometry[firstEnd.LoopIdx]));
            }

            var insertableLoop = GetAproximatedCurves(data, barGeometry[secondEnd.LoopIdx]);
            // Joining start to start or end to end needs the new loop reversed first, and every
            // sortedEnds entry of that loop calls FlipEnd so later pairs match its new
            // orientation.
            if (firstEnd.endIdx == secondEnd.endIdx)
            {
                insertableLoop = IntersectionInfoUtils.GetReversedCurves(insertableLoop);
                foreach (var el in sortedEnds)
                {
                    if (el.LoopIdx == secondEnd.LoopIdx)
                    {
                        el.FlipEnd();
                    }
                }
            }
            // The loop is recorded as merged only after AssimilateLoop succeeds.
            if (!AssimilateLoop(data, ref resLoop, firstEnd, insertableLoop, secondEnd))
            {
                return false;
            }
            mergedLoops.Add(secondEnd.LoopIdx);
            return true;
        }

        public static XYZ GetCenter(XYZ a, XYZ b)
        {
            return new XYZ((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2);
        }

        public static void SwapEnds(ref LoopEnd firstEnd, ref LoopEnd secondEnd)
        {
            LoopEnd tmp = firstEnd;
            firstEnd = secondEnd;
            secondEnd = tmp;
        }
        //! can only stitch loops of lines and arcs
        public static bool AssimilateLoop(RebarCurvesData data, ref List<IntersectionInfo> Bar1, LoopEnd firstEnd, List<IntersectionInfo> Bar2, LoopEnd secondEnd)
        {
            // Joins Bar2 to Bar1 at firstEnd of Bar1 and secondEnd of Bar2, editing both lists and
            // leaving the joined bar in Bar1. Tangent rays at the joining ends pick the case as in
            // StitchSingleLoop: aligned ends go to MergeTangentLoops, and a meeting point on
            // neither ray's side has both bars cut back to their first crossing and trimmed there.
            // A point on both sides extends both ends, and a point on one side cuts the other bar
            // at that ray's hit and extends the first to it. Returns false when the rays do not
            // meet in exactly one point or anything throws.
            try
            {
                IntersectionInfo firstIdxSegment = Bar1[firstEnd.endIdx == 0 ? 0 : Bar1.Count - 1];
                IntersectionInfo secondIdxSegment = Bar2[secondEnd.endIdx == 0 ? 0 : Bar2.Count - 1];

                double diameter = data.GetRebarUpdateCurvesData().GetBarModelDiameter();
                Line firstLine = TrimExtendUtils.CreateTangentAtEnd(firstIdxSegment.CurveTrf, firstEnd.endIdx);
                Line secondLine = TrimExtendUtils.CreateTangentAtEnd(secondIdxSegment.CurveTrf, secondEnd.endIdx);
                XYZ betweenEnds = firstIdxSegment.CurveTrf.GetEndPoint(firstEnd.endIdx) - secondIdxSegment.CurveTrf.GetEndPoint(secondEnd.endIdx);
                if ((vecsAreParallel(firstLine.Direction, secondLine.Direction) != 0 && vecsAreParallel(firstLine.Direction, betweenEnds) != 0))
                {
                    return MergeTangentLoops(ref Bar1, firstEnd.endIdx, ref Bar2, secondEnd.endIdx);
                }
                else
                {
                    IntersectionResultArray results;
                    if (firstLine.Intersect(secondLine, out results) == SetComparisonResult.Overlap)
                    {
                        if (results.Size == 1)
                        {
                            XYZ interesctionPoint = results.get_Item(0).XYZPoint;
                            IntersectionResult resultFirst = firstLine.Project(interesctionPoint);
                            IntersectionResult resultSecond = secondLine.Project(interesctionPoint);
                            bool doExtendFirst = DoubleUtils.IsZero(resultFirst.Parameter, 1e-09) || !DoubleUtils.IsLessThan(resultFirst.Parameter, 0, 1e-09);
                            bool doExtendSecond = DoubleUtils.IsZero(resultSecond.Parameter, 1e-09) || !DoubleUtils.IsLessThan(resultSecond.Parameter, 0, 1e-09);
                            if (!(doExtendFirst || doExtendSecond))
                            {
                                // IntersectLoops scans Bar1 and then Bar2 from index 0, so the
                                // crossing found is the first one in that scan order.
                                if (!IntersectLoops(Bar1, Bar2, out var idx1, out var idx2, out XYZ intPnt)) return false;

                                // Segments beyond the crossing are dropped on each bar's joining
                                // side, and the segment now at that end is read again.
                                RemoveToIdx(Bar1, idx1, firstEnd.endIdx);
                                firstIdxSegment = Bar1[firstEnd.endIdx == 0 ? 0 : (Bar1.Count - 1)];
                                RemoveToIdx(Bar2, idx2, secondEnd.endIdx);
                                secondIdxSegment = Bar2[secondEnd.endIdx == 0 ? 0 : (Bar2.Count - 1)];

                                if (!DoTrim(Bar1, firstIdxSegment.CurveTrf, intPnt, firstEnd.endIdx, diameter) ||
                                                                    !DoTrim(Bar2, secondIdxSegment.CurveTrf, intPnt, secondEnd.endIdx, diameter))
                                {
                                    return false;
                                }

                                // At Bar1's start, Bar2 goes in front; at its end, Bar2 goes
                                // after. MergeLoops has already reversed Bar2 where needed so that
                                // its joining end faces Bar1.
                                if (firstEnd.endIdx == 0)
                                {
                                    Bar1.InsertRange(0, Bar2);
                                }
                                else
                                {
                                    Bar1.AddRange(Bar2);
                                }

                                return true;
                            }
                            else if (doExtendFirst && doExtendSecond)
                            {
                                if (ExtendAngleLimit(firstLine, secondLine))
                                {
                                    return false;
                                }
                                int _ = -1;
                                if (!DoExtend(Bar1, firstIdxSegment.CurveTrf, interesctionPoint, firstEnd.endIdx, diameter, ref _) || !DoExtend(Bar2, secondIdxSegment.CurveTrf, interesctionPoint, secondEnd.endIdx, diameter, ref _))
                                {
                                    return false;
                                }

                                if (firstEnd.endIdx == 0)
                                {
                                    Bar1.InsertRange(0, Bar2);
                                }
                                else
                                {
                                    Bar1.AddRange(Bar2);
                                }

                                return true;
                            }
                            else
                            {
                                // The end whose ray reaches the meeting point is extended. Its ray
                                // is searched on the other bar, walking from that bar's joining
                                // end, and that bar is cut and trimmed at the single hit.
                                Line primaryRay = doExtendFirst ? firstLine : secondLine;
                                var bar1 = doExtendFirst ? Bar2 : Bar1;//the one you want to trim
                                var bar2 = doExtendFirst ? Bar1 : Bar2;//the one you want to extend
                                LoopEnd bar1End = doExtendFirst ? secondEnd : firstEnd;
                                LoopEnd bar2End = doExtendFirst ? firstEnd : secondEnd;
                                if (!FindSelfIntersection(bar1, bar1End.endIdx, primaryRay, false, out var s, out var endIdx))
                                {
                                    return false;
                                }

                                RemoveToIdx(bar1, endIdx, bar1End.endIdx);
                                secondIdxSegment = bar1[bar1End.endIdx == 0 ? 0 : bar1.Count - 1];
                                if (!DoTrim(bar1, secondIdxSegment.CurveTrf, s, bar1End.endIdx, diameter))
                                {
                                    return false;
                                }

                                firstIdxSegment = bar2[bar2End.endIdx == 0 ? 0 : bar2.Count - 1];
                                int _ = -1;
                                if (!DoExtend(bar2, firstIdxSegment.CurveTrf, s, bar2End.endIdx, diameter, ref _))
                                {

                                    return false;
                                }

                                // bar1 and bar2 are the same list objects as Bar2 and Bar1, so the
                                // edits above are already in them.
                                if (firstEnd.endIdx == 0)
                                {
                                    Bar1.InsertRange(0, Bar2);
                                }
                                else
                                {
                                    Bar1.AddRange(Bar2);
                                }

                                return true;
                            }

                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch 
            {
                return false;
            }

            return false;
        }

        public static bool IntersectLoops(List<IntersectionInfo> Bar1, List<IntersectionInfo> Bar2, out int idx1, out int idx2, out XYZ intPnt)
        {
            // Returns the first pair of segments, with Bar1 as the outer loop and Bar2 as the
            // inner, whose curves intersect, together with their indices and the point. If that
            // first pair touches in more than one point, or no pair intersects, the result is
            // false and both indices stay -1.
            idx1 = idx2 = -1;
            intPnt = null;
            int i = 0;
            int j = 0;
            foreach (var el1 in Bar1)
            {
                j = 0;
                foreach (var el2 in Bar2)
                {
                    IntersectionResultArray ress;
                    if (el1.CurveTrf.Intersect(el2.CurveTrf, out ress) == SetComparisonResult.Overlap)
                    {
                        if (ress.Size > 1)
                        {
                            return false;
                        }

                        idx1 = i;
                        idx2 = j;
                        intPnt = ress.get_Item(0).XYZPoint;
                        return true;
                    }

                    j++;
                }
                i++;
            }

            return false;
        }

        public static int OtherEnd(int iEnd)
        {
            return iEnd == 0 ? 1 : 0;
        }

        public static int GetEndIdx(List<IntersectionInfo> bar, int iEnd, bool toInsert = false)
        {
            // Gives the index of the end segment for iEnd or, with toInsert, the index at which a
            // new segment goes beyond that end: 0 for the start, Count for the end.
            if (iEnd == 0)
            {
                return 0;
            }
            else
            {
                if (toInsert)
                {
                    return bar.Count;
                }
                else
                {
                    return bar.Count - 1;
                }
            }
        }

        public static bool MergeTangentLoops(ref List<IntersectionInfo> Bar1, int endIdx1, ref List<IntersectionInfo> Bar2, int endIdx2)
        {
            // Joins two bars whose joining ends lie on one line, so the gap becomes straight and
            // adjacent straight end segments are absorbed into it. Bar2 is placed before Bar1 when
            // joining at Bar1's start and after it otherwise, with both lists edited in place.
            // Only lines and arcs are handled; other end curves return false before any change.
            bool bAppendLine1FirstInBar1 = endIdx1 == 0;
            IntersectionInfo firstIdxSegment = Bar1[GetEndIdx(Bar1, endIdx1)];
            IntersectionInfo secondIdxSegment = Bar2[GetEndIdx(Bar2, endIdx2)];
            XYZ EndPntSecIdxSegment = secondIdxSegment.CurveTrf.GetEndPoint(endIdx2);
            XYZ EndPntFirstIdxSegment = firstIdxSegment.CurveTrf.GetEndPoint(endIdx1);
            if (firstIdxSegment.CurveTrf is Line)
            {
                FreeFormFace firstFace = firstIdxSegment.FirstFace;
                FreeFormFace secondFace = firstIdxSegment.SecondFace;
                FreeFormFace firstFaceSec = secondIdxSegment.FirstFace;
                if (secondIdxSegment.CurveTrf is Line)
                {
                    XYZ OtherEndP1 = firstIdxSegment.CurveTrf.GetEndPoint(OtherEnd(endIdx1));
                    XYZ OtherEndP2 = secondIdxSegment.CurveTrf.GetEndPoint(OtherEnd(endIdx2));
                    // Line–line: both end lines are replaced by one line between their far
                    // endpoints. It runs from Bar2 into Bar1 at Bar1's start, and from Bar1 into
                    // Bar2 at its end.
                    Line newLine = bAppendLine1FirstInBar1 ? Line.CreateBound(OtherEndP2, OtherEndP1) : Line.CreateBound(OtherEndP1, OtherEndP2);
                    Bar1.RemoveAt(GetEndIdx(Bar1, endIdx1));
                    Bar2.RemoveAt(GetEndIdx(Bar2, endIdx2));
                    IntersectionInfo elem = new IntersectionInfo(firstFace, secondFace, newLine);
                    elem.AlternateFace = firstFaceSec;
                    // At the start, the new line goes to index 0 and Bar2 is then inserted in
                    // front of it; at the end, both are appended, line first.
                    Bar1.Insert(GetEndIdx(Bar1, endIdx1, true), elem);
                    Bar1.InsertRange(GetEndIdx(Bar1, endIdx1, true), Bar2);
                }
                else if (secondIdxSegment.CurveTrf is Arc)
                {
                    XYZ OtherEndP1 = firstIdxSegment.CurveTrf.GetEndPoint(OtherEnd(endIdx1));
                    XYZ EndP2 = secondIdxSegment.CurveTrf.GetEndPoint(endIdx2);
                    // Line–arc: only Bar1's line is absorbed; the new line reaches the arc's
                    // joining endpoint, and Bar2 is kept whole.
                    Line newLine = bAppendLine1FirstInBar1 ? Line.CreateBound(EndP2, OtherEndP1) : Line.CreateBound(OtherEndP1, EndP2);
                    Bar1.RemoveAt(GetEndIdx(Bar1, endIdx1));
                    IntersectionInfo elem = new IntersectionInfo(firstFace, secondFace, newLine);
                    elem.AlternateFace = firstFaceSec;
                    Bar1.Insert(GetEndIdx(Bar1, endIdx1, true), elem);
                    Bar1.InsertRange(GetEndIdx(Bar1, endIdx1, true), Bar2);
                }
                else
                {
                    return false;
                }
            }
            else if (firstIdxSegment.CurveTrf is Arc)
            {
                // When Bar1 ends in an arc, the new segment takes Bar2's faces and records Bar1's
                // first face as AlternateFace.
                FreeFormFace firstFace = secondIdxSegment.FirstFace;
                FreeFormFace secondFace = secondIdxSegment.SecondFace;
                FreeFormFace firstFaceSec = firstIdxSegment.FirstFace;
                if (secondIdxSegment.CurveTrf is Line)
                {
                    XYZ EndP1 = firstIdxSegment.CurveTrf.GetEndPoint(endIdx1);
                    XYZ OtherEndP2 = secondIdxSegment.CurveTrf.GetEndPoint(OtherEnd(endIdx2));
                    // Arc–line: Bar2's line is replaced by one from the arc's endpoint to the
                    // line's far endpoint, inserted into Bar2 at its joining end before Bar2 is
                    // joined.
                    Line newLine = bAppendLine1FirstInBar1 ? Line.CreateBound(OtherEndP2, EndP1) : Line.CreateBound(EndP1, OtherEndP2);
                    Bar2.RemoveAt(GetEndIdx(Bar2, endIdx2));
                    IntersectionInfo elem = new IntersectionInfo(firstFace, secondFace, newLine);
                    elem.AlternateFace = firstFaceSec;
                    Bar2.Insert(GetEndIdx(Bar2, endIdx2, true), elem);
                    Bar1.InsertRange(GetEndIdx(Bar1, endIdx1, true), Bar2);

                }
                else if (secondIdxSegment.CurveTrf is Arc)
                {
                    // Arc–arc: a bridging line between the two arc endpoints is added at Bar2's
                    // joining end.
                    Line newLine = bAppendLine1FirstInBar1 ? Line.CreateBound(EndPntSecIdxSegment, EndPntFirstIdxSegment) : Line.CreateBound(EndPntFirstIdxSegment, EndPntSecIdxSegment);
                    IntersectionInfo elem = new IntersectionInfo(firstFace, secondFace, newLine);
                    elem.AlternateFace = firstFaceSec;
                    Bar2.Insert(GetEndIdx(Bar2, endIdx2, true), elem);
                    Bar1.InsertRange(GetEndIdx(Bar1, endIdx1, true), Bar2);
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

            return true;
        }

        public static bool isClosedLoop(List<IntersectionInfo> wannabeLoop)
        {
            // A loop is closed when the start of the first segment and the end of the last are
            // almost equal by XYZ.IsAlmostEqualTo; at least one segment is needed.
            return wannabeLoop[0].CurveTrf.GetEndPoint(0).IsAlmostEqualTo(wannabeLoop[wannabeLoop.Count - 1].CurveTrf.GetEndPoint(1));
        }

        public static bool IsStirrupConvex(List<IntersectionInfo> bar)
        {
            // Every joint, including the closing one from the last segment back to the first, must
            // give the same GetSign result for the tangent leaving one segment and entering the
            // next; an open bar is never convex.
            if (!isClosedLoop(bar))
            {
                return false;
            }

            XYZ firstTang = bar[bar.Count - 1].CurveTrf.ComputeDerivatives(1.0, true).BasisX.Normalize();
            XYZ secondTang = bar[0].CurveTrf.ComputeDerivatives(0.0, true).BasisX.Normalize();
            bool isPos = GetSign(firstTang, secondTang);
            for (int i = 1; i < bar.Count; i++)
            {
                firstTang = bar[i - 1].CurveTrf.ComputeDerivatives(1.0, true).BasisX.Normalize();
                secondTang = bar[i].CurveTrf.ComputeDerivatives(0.0, true).BasisX.Normalize();
                if (isPos != GetSign(firstTang, secondTang))
                {
                    return false;
                }
            }

            return true;
        }

        public static bool ExtendAngleLimit(Line firstRay, Line secondRay)
        {
            // True means the two ray directions are within DebugModes.GetExtendAngleTolerance() of
            // each other, since AngleTo gives 0 to π, and callers then refuse to extend both ends.
            var angle = firstRay.Direction.Normalize().AngleTo(secondRay.Direction.Normalize()); //works with vectors
            return DoubleUtils.IsLessThan(angle, DebugModes.GetExtendAngleTolerance(), 1e-09);
        }

        public static bool MultiplePathIntersections(Plane cuttingPlane,
            IList<Curve> distribPath, List<List<IntersectionInfo>> barGeometries, int mainIndex, out List<int> validLoops, out int newMainIdx)
        {
            // Uses the points where the distribution path crosses cuttingPlane to keep only the
            // loops on the main loop's side. Loop midpoints are projected onto the line through
            // the first and last crossing points and sorted by their parameter along it. The half
            // that holds the main loop goes to validLoops, with newMainIdx set to the main loop's
            // position there. Returns false, with newMainIdx left as mainIndex, for fewer than two
            // crossing points, an odd number of points or loops, a failed projection, or a missing
            // main loop.
            newMainIdx = mainIndex;
            validLoops = new List<int>();
            List<XYZ> pnts = new List<XYZ>();
            foreach (var crv in distribPath)
            {
                List<XYZ> intResults = FreeFormCurveUtils.IntersectWithCurve(cuttingPlane, crv, DoubleUtils.GetTolerance());
                if (intResults != null)
                {
                    foreach (var pnt in intResults)
                    {
                        // Crossings within 1e-09 of an earlier one are counted once.
                        if (pnts.FindIndex(xx => DoubleUtils.IsZero(xx.DistanceTo(pnt), 1e-09)) == -1)
                        {
                            pnts.Add(pnt);
                        }
                    }
                }
            }

            if (pnts.Count > 1)
            {
                if (pnts.Count % 2 != 0)
                {
                    return false;
                }

                Line ll = Line.CreateUnbound(pnts[0], pnts[pnts.Count - 1] - pnts[0]);
                List<LoopEnd> allEnds = new List<LoopEnd>();
                for (int i = 0; i < barGeometries.Count; i++)
                {
                    var bg = barGeometries[i];
                    XYZ centrePnt = GetCenter(bg[0].CurveTrf.GetEndPoint(0), bg[bg.Count - 1].CurveTrf.GetEndPoint(1));
                    var res = ll.Project(centrePnt);
                    if (res == null)
                    {
                        return false;
                    }

                    // The projection parameter is kept in the LoopEnd's Angle field, where it
                    // serves only as a sort key.
                    allEnds.Add(new LoopEnd(i, 0, res.Parameter));
                }

                if (allEnds.Count % 2 != 0)
                {
                    return false;
                }

                allEnds = allEnds.OrderBy(xx => xx.Angle).ToList();
                int idx = allEnds.FindIndex(xx => xx.LoopIdx == mainIndex);
                if (idx == -1)
                {
                    return false;
                }

                // With 4 loops at parameters -2, -1, 1, 2 and the main loop third, idx 2 is not
                // below 2, so the last two loops are kept and newMainIdx becomes 0.
                if (idx < allEnds.Count / 2)
                {
                    for (int i = 0; i < allEnds.Count / 2; i++)
                    {
                        if (allEnds[i].LoopIdx == mainIndex)
                        {
                            newMainIdx = i;
                        }
                        validLoops.Add(allEnds[i].LoopIdx);
                    }
                }
                else
                {
                    for (int i = allEnds.Count / 2; i < allEnds.Count; i++)
                    {
                        if (allEnds[i].LoopIdx == mainIndex)
                        {
                            newMainIdx = validLoops.Count;
                        }
                        validLoops.Add(allEnds[i].LoopIdx);
                    }
                }

                return true;
            }

            return false;
        }

        private static bool TrimCurvesAndAlignBars(List<IntersectionInfo> startRebarCurves, ref List<IntersectionInfo> endRebarCurves, double distanceToTrimCurves)
        {
            // Breaks the AlignBars tie: the start bar's ends are moved distanceToTrimCurves inward
            // along its first and last curves, the end bar's ends are kept, and the two pairings
            // are compared again. Only a strictly shorter crossed pairing reverses endRebarCurves.
            // Another tie keeps the orientation, and curves other than lines and arcs return
            // false.
            Curve firstCurve = startRebarCurves[0].CurveTrf;
            Curve secondCurve = startRebarCurves[startRebarCurves.Count - 1].CurveTrf;

            XYZ[] endPoints = new XYZ[4];
            endPoints[2] = endRebarCurves[0].CurveTrf.GetEndPoint(0);
            endPoints[3] = endRebarCurves[endRebarCurves.Count - 1].CurveTrf.GetEndPoint(1);

            if (firstCurve is Line)
            {
                TrimLineAndReturnEndPoint(firstCurve as Line, 0, distanceToTrimCurves, ref endPoints[0]);
            }
            else if (firstCurve is Arc)
            {
                TrimArcAndReturnEndPoint(firstCurve as Arc, 0, distanceToTrimCurves, ref endPoints[0]);
            }
            else
            {
                return false;
            }

            if (secondCurve is Line)
            {
                TrimLineAndReturnEndPoint(secondCurve as Line, 1, distanceToTrimCurves, ref endPoints[1]);
            }
            else if (secondCurve is Arc)
            {
                TrimArcAndReturnEndPoint(secondCurve as Arc, 1, distanceToTrimCurves, ref endPoints[1]);
            }
            else
            {
                return false;
            }

            double dist1 = endPoints[0].DistanceTo(endPoints[2]) + endPoints[1].DistanceTo(endPoints[3]);
            double dist2 = endPoints[0].DistanceTo(endPoints[3]) + endPoints[1].DistanceTo(endPoints[2]);

            if (!DoubleUtils.IsLessOrAlmostEqual(dist1, dist2, 1e-09))
            {
                endRebarCurves = IntersectionInfoUtils.GetReversedCurves(endRebarCurves);
                return true;
            }

            return false;
        }

        private static void TrimLineAndReturnEndPoint(Line line, int lineEnd, double distanceToTrimCurves, ref XYZ point)
        {
            // Moving inward means raising the parameter at end 0 and lowering it at end 1; Revit
            // line parameters are in length units, so the point moves by that distance.
            distanceToTrimCurves = (lineEnd == 0 ? distanceToTrimCurves : -distanceToTrimCurves);
            double lineParameterToTrim = line.GetEndParameter(lineEnd) + distanceToTrimCurves;
            point = line.Evaluate(lineParameterToTrim, false);
        }

        private static void TrimArcAndReturnEndPoint(Arc arc, int arcEnd, double distanceToTrimCurves, ref XYZ point)
        {
            // The kept arc length is turned into an angle and laid off from the opposite end's
            // parameter. For parameters 0 to π/2, radius 2 and 0.01 trimmed at end 1, the point
            // lands at π/2 − 0.005; at end 0 the angle is negated, giving 0.005.
            double arcLenght = arc.Length - distanceToTrimCurves;
            double angle = arcLenght / arc.Radius;
            if (arcEnd == 0)
            {
                angle *= -1.0;
            }
            double arcParameterToTrim = arc.GetEndParameter(1 - arcEnd) + angle;
            point = arc.Evaluate(arcParameterToTrim, false);
        }
    }
}

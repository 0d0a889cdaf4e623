/*
 * Builds the same isolines as the multithreaded behavior, but on the calling thread, appending
 * each one to a local list as it is traced. With equal start and end curve counts, each curve pair
 * is tessellated and every point is traced in curve-then-point order, and an overlapping pair at a
 * curve boundary is collapsed to its shorter member. Otherwise points come from
 * GenerateIsolineEnds and all but the first and last are traced. The list reaches itcData.Isolines
 * only if it holds at least two curves, and an error in the equal-count path stops the run with
 * nothing added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FreeFormRebar.ThreadUtils
{
    class SingleThreadIsolineBehavior : IsolineThreadedBehavior
    {
        public override void Execute(ref ThreadedComputationData tcData)
        {
            if (!(tcData is IsolineThreadedComputationData))
                return;

            var itcData = (tcData as IsolineThreadedComputationData);
            List<FreeFormCurve> isolines = new List<FreeFormCurve>();

            // compute control points
            int isolineNB = DebugModes.GetIsolineNumber();

            // first handle the case in which the number of start and end curves are the same
            // or handle ready made rebars with the same simple operations
            if (itcData.StartRebarCurves.Count == itcData.EndRebarCurves.Count)
            {
                // Tracks whether the last isoline of the previous curve was valid; the overlap
                // test at the next curve's first point runs only when it was, so an invalid edge
                // isoline is never compared.
                bool removeEdges = true;

                for (int i = 0; i < itcData.StartRebarCurves.Count; i++)
                {
                    var startControlPoints = PointOnBar.TesselateIntersection(itcData.StartRebarCurves[i], isolineNB);
                    var endControlPoints = PointOnBar.TesselateIntersection(itcData.EndRebarCurves[i], isolineNB);
                    var originatingEdge = GetCorespondingEdgeForIntersectionCurve(itcData.UtilitiesInstance, itcData.StartRebarCurves[i].FirstFace, itcData.StartRebarCurves[i].OriginalIntersectionTrf);

                    for (int j = 0; j < startControlPoints.Count; j++)
                    {
                        FreeFormCurve currentIsoline = null;
                        try
                        {
                            Autodesk.Revit.DB.XYZ direction = GetDirectionTowardsTheFace(itcData.UtilitiesInstance, originatingEdge, startControlPoints[j].XYZ, startControlPoints[j].FreeFormFace);

                            currentIsoline = CreateIsoline(itcData.UtilitiesInstance, startControlPoints[j],
                            endControlPoints[j], itcData.ReinforcedFaces, itcData.Offset, direction,
                            itcData.StartRebarCurves[i].CurveTrf);
                        }
                        catch (DirectionExceptionForSwitchinFaces)
                        {
                            // Any direction failure in this branch ends the whole run with nothing
                            // added to itcData.Isolines.
                            itcData.ErrorMessage = Properties.Resources.string_no_valid_direction_for_switch_face;
                            return;
                        }
                        catch (DirectionExceptionForFirstStep)
                        {
                            itcData.ErrorMessage = Properties.Resources.string_no_valid_direction_for_isoline;
                            return;
                        }

                        if (currentIsoline == null || currentIsoline.ControlPoints.Count < 2)
                        {
                            // another edge bar, we don't want this one
                            if (j == startControlPoints.Count - 1)
                                removeEdges = false;
                            // A missing isoline at the first point also skips the overlap test,
                            // because that test runs only when j is 0.
                            continue;
                        }

                        // these are the edge bars normally, but only if there was no error
                        if (j == startControlPoints.Count - 1)
                            removeEdges = true;

                        #region REMOVE OVERLAPPING ISOLINES
                        // only used for ready made rebars which would result in situations like this:  ===
                        if (j == 0 && i > 0 && isolines.Count > 0)
                        {
                            FreeFormCurve lastIsoline = isolines.ElementAt(isolines.Count - 1);

                            if (removeEdges)
                            {
                                var ratio = currentIsoline.ApproximateLength / lastIsoline.ApproximateLength;

                                double side_tolerance = DebugModes.GetSameStartEndPointIsolineTolerance();

                                // Within tolerance the shorter of the pair survives: a longer
                                // current isoline is skipped, otherwise the previous one is
                                // replaced, so on equal length the current one stays. Outside
                                // tolerance the run fails with nothing added.
                                if (DoubleUtils.IsLessThan(1 - side_tolerance, ratio) && DoubleUtils.IsLessThan(ratio, 1 + side_tolerance))
                                {
                                    if (DoubleUtils.IsLessThan(lastIsoline.ApproximateLength, currentIsoline.ApproximateLength))
                                        continue;

                                    isolines.RemoveAt(isolines.Count - 1);
                                }
                                else
                                {
                                    itcData.ErrorMessage = Properties.Resources.string_no_valid_direction_for_switch_face;
                                    return;
                                }
                            }
                        }
                        #endregion

                        isolines.Add(currentIsoline);
                    }
                }
            }
            // if number of start and end curves is different
            else
            {
                List<PointOnBar> startControlPoints, endControlPoints;

                // the "L" and "U" rebar types
                int maxNumberBars = itcData.StartRebarCurves.Count > itcData.EndRebarCurves.Count ? itcData.StartRebarCurves.Count : itcData.EndRebarCurves.Count;
                maxNumberBars *= isolineNB;
                GenerateIsolineEnds(itcData.UtilitiesInstance, itcData.StartRebarCurves, itcData.EndRebarCurves, out startControlPoints, out endControlPoints, maxNumberBars);

                // start at 1 because we need to avoid the edge bars
                for (int i = 1; i < startControlPoints.Count - 1; i++)
                {
                    // since we don't have to deal with edges we only need to do this section for "L" and "U" shaped rebars
                    try
                    {
                        // In this branch a direction failure only sets ErrorMessage and the loop
                        // moves on, so later points are still traced and can be added.
                        FreeFormCurve currentIsoline = CreateIsoline(itcData.UtilitiesInstance, startControlPoints[i],
                    endControlPoints[i], itcData.ReinforcedFaces, itcData.Offset);

                        if (currentIsoline == null || currentIsoline.ControlPoints.Count < 2)
                            continue;

                        isolines.Add(currentIsoline);
                    }
                    catch (DirectionExceptionForSwitchinFaces)
                    {
                        itcData.ErrorMessage = Properties.Resources.string_no_valid_direction_for_switch_face;
                    }
                    catch (DirectionExceptionForFirstStep)
                    {
                        itcData.ErrorMessage = Properties.Resources.string_no_valid_direction_for_isoline;
                    }
                }
            }

            // With fewer than two isolines nothing is added, matching the two-curve minimum in
            // FilterTaskResults.
            if(isolines!=null && isolines.Count >= 2)
                itcData.Isolines.AddRange(isolines);
        }
    }
}

/*
 * Computes isolines between start and end rebar curves in parallel tasks and appends the usable
 * ones to the shared computation data. When both sides have the same number of curves, one task
 * per curve pair builds control points, then one task per control point traces an isoline, and
 * near-equal isolines where neighbouring groups meet are merged. Otherwise control points are
 * generated across both ends for L and U shapes, and one task runs per interior point. Execute
 * waits for every task, then places each result at its isolineIdx, stops at the first task error,
 * and needs at least two non-null isolines before it compacts and stores them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FreeFormRebar.ThreadUtils
{
    class MultiThreadIsolineBehavior : IsolineThreadedBehavior
    {
        public override void Execute(ref ThreadedComputationData tcData)
        {
            // Data of any other type is ignored: no isolines are added and no error message is
            // set.
            if (!(tcData is IsolineThreadedComputationData))
                return;

            var itcData = (tcData as IsolineThreadedComputationData);

            // compute control points
            int isolineNB = DebugModes.GetIsolineNumber();

            #region ISOLINE COMPUTATION COMMON
                // Only the equal-count branch sets this, so the seam check between curve groups
                // never runs for L and U shapes.
                bool removeOverlappingIsolines = false;
            // A placeholder of length 1. CreateIsolineComputationTasks grows it, and the else
            // branch resizes it to its exact size.
            Task<ComputeIsolineTaskResult>[] computeIsolinesTasks = new Task<ComputeIsolineTaskResult>[1];
            #endregion

            #region NUMBER OF START AND END CURVES IS THE SAME 

            if (itcData.StartRebarCurves.Count == itcData.EndRebarCurves.Count)
            {
                removeOverlappingIsolines = true;
                // One task per start/end curve pair with the same index. Each task returns its own
                // index, so later steps do not rely on completion order.
                Task<ComputeControlPointsTaskResult>[] computeControlPointsTasks = new Task<ComputeControlPointsTaskResult>[itcData.StartRebarCurves.Count];

                for (int j = 0; j < itcData.StartRebarCurves.Count; j++)
                {
                    // pass the index as the task state, not the loop iterator

                    computeControlPointsTasks[j] = Task<ComputeControlPointsTaskResult>.Factory.StartNew(index => 
                    {
                        return ComputeControlPoints((int)index, itcData, isolineNB); 
                    }, j);
                }


                // All control point groups must exist before the isoline tasks are laid out,
                // because each group's slot range depends on its point count.
                Task.WaitAll(computeControlPointsTasks);
                CreateIsolineComputationTasks(ref computeIsolinesTasks, computeControlPointsTasks, itcData);
            }
            #endregion

            #region NUMBER OF START AND END CURVES IS DIFFERENT.   HANDLES "U" and "L" shaped rebars 
            else
            {
                List<PointOnBar> startControlPoints, endControlPoints;

                // the "L" or "U" rebar types
                int maxNumberBars = itcData.StartRebarCurves.Count > itcData.EndRebarCurves.Count ? itcData.StartRebarCurves.Count : itcData.EndRebarCurves.Count;
                // For example, 2 start curves, 1 end curve and isolineNB 5 give maxNumberBars 10.
                maxNumberBars *= isolineNB;
                GenerateIsolineEnds(itcData.UtilitiesInstance, itcData.StartRebarCurves, itcData.EndRebarCurves, out startControlPoints, out endControlPoints, maxNumberBars);

                // The first and last control points are skipped, so there are Count - 2 tasks. For
                // example, 10 points give 8 tasks, and task k uses point k + 1.
                System.Array.Resize(ref computeIsolinesTasks, startControlPoints.Count - 2);
                // start at 1 because we need to avoid the edge bars
                for (int i = 1; i < startControlPoints.Count - 1; i++)
                {
                    // since we don't have to deal with edges we only need to do this section for "L" and "U" shaped rebars
                    computeIsolinesTasks[i - 1] = Task<ComputeIsolineTaskResult>.Factory.StartNew(idx =>
                    {
                        // The state is i - 1, so the result's isolineIdx equals this task's slot
                        // in computeIsolinesTasks.
                        return ComputeIsolineForControlPointWhenDifferentNbOfStartEndCurves((int)idx, startControlPoints[(int)idx + 1], endControlPoints[(int)idx + 1], itcData);
                    }, i - 1);
                }
            }
            #endregion

            Task.WaitAll(computeIsolinesTasks);
            // The task array is passed in order, and each result carries its own slot index, so
            // isolines stay ordered by control point.
            ProcessTaskResults(computeIsolinesTasks, ref itcData, removeOverlappingIsolines);
        }

        /// <summary>
        /// Flattens the groups into one array: the task for point j of group g goes to slot j + g *
        /// count. For example, groups of 5 points put group 2 in slots 10..14 and grow the array to
        /// 15. The array is passed by ref because Array.Resize replaces it.
        /// </summary>
        private void CreateIsolineComputationTasks(ref Task<ComputeIsolineTaskResult>[] computeIsolinesTasks, Task<ComputeControlPointsTaskResult>[] computeControlPointsTasks, IsolineThreadedComputationData itcData)
        {
            for (int i = 0; i < computeControlPointsTasks.Length; i++)
            {
                var cpt = computeControlPointsTasks[i].Result;
                int indexOfCP = cpt.index;

                if ((indexOfCP + 1) * cpt.startControlPoints.Count > computeIsolinesTasks.Length)
                    System.Array.Resize(ref computeIsolinesTasks, (indexOfCP + 1) * cpt.startControlPoints.Count);

                for (int j = 0; j < cpt.startControlPoints.Count; j++)
                {
                    // Each task gets its own parameters object, so the point index j is not shared
                    // through the closure with later loop iterations.
                    ComputeIsolineTaskParameters parameters = new ComputeIsolineTaskParameters(cpt);
                    parameters.index = j;
                    computeIsolinesTasks[j + indexOfCP * cpt.startControlPoints.Count] = Task<ComputeIsolineTaskResult>.Factory.StartNew(param =>
                    {
                        var computeSurfaceParams = (ComputeIsolineTaskParameters)param;
                        // The group index and the point list are passed on so that
                        // ComputeIsolineForControlPointAt gives the same slot number this loop
                        // wrote the task into.
                        return ComputeIsolineForControlPointAt(computeSurfaceParams.index, computeSurfaceParams.param.originatingEdge, 
                            computeSurfaceParams.param.startControlPoints, computeSurfaceParams.param.endControlPoints, itcData.StartRebarCurves[computeSurfaceParams.param.index].CurveTrf,
                            computeSurfaceParams.param.index, itcData);
                    }, parameters);
                }
            }
        }

        /// <summary>
        /// Tessellates the start and end curves at one index, using isolineNB as the count
        /// argument. It also finds the edge belonging to the start curve's first face, which later
        /// gives each isoline its direction.
        /// </summary>
        private ComputeControlPointsTaskResult ComputeControlPoints(int index, IsolineThreadedComputationData itcData, int isolineNB)
        {
            ComputeControlPointsTaskResult result = new ComputeControlPointsTaskResult();
            int i = index;
            result.index = i;

            result.startControlPoints = PointOnBar.TesselateIntersection(itcData.StartRebarCurves[i], isolineNB);
            result.endControlPoints = PointOnBar.TesselateIntersection(itcData.EndRebarCurves[i], isolineNB);

            result.originatingEdge = GetCorespondingEdgeForIntersectionCurve(itcData.UtilitiesInstance, 
                itcData.StartRebarCurves[i].FirstFace, 
                itcData.StartRebarCurves[i].OriginalIntersectionTrf);

            return result;
        }

        private void ProcessTaskResults(Task<ComputeIsolineTaskResult>[] computeIsolinesTasks, ref IsolineThreadedComputationData itcData, bool removeOverlappingIsolines)
        {
            // Sized to the task count, so a slot whose isoline is null stays null until
            // RemoveNullIsolines compacts the array.
            FreeFormCurve[] isolineArr = new FreeFormCurve[computeIsolinesTasks.Length];
            if (!FilterTaskResults(computeIsolinesTasks, itcData, ref isolineArr))
                return;

            // The seam check runs before nulls are removed, so group boundaries still fall at
            // multiples of isolineNB. If it fails, the switch-face error is set and nothing is
            // added.
            if (removeOverlappingIsolines && !RemoveOverlappingIsolines(ref isolineArr))
            {
                itcData.ErrorMessage = Properties.Resources.string_no_valid_direction_for_switch_face;
                return;
            }

            RemoveNullIsolines(ref isolineArr);
            itcData.Isolines.AddRange(isolineArr);
        }

        private bool FilterTaskResults(Task<ComputeIsolineTaskResult>[] computeIsolinesTasks, IsolineThreadedComputationData itcData, ref FreeFormCurve[] isolineArr)
        {
            // The first result with throwedException, in array order, sets ErrorMessage and stops
            // the scan. Having fewer than two non-null isolines also returns false, but leaves
            // ErrorMessage unchanged.
            int numberOfNullIsolines = 0;
            foreach (var task in computeIsolinesTasks)
            {
                var task_result = task.Result;
                if (task_result.throwedException)
                {
                    itcData.ErrorMessage = task_result.errorMessage;
                    return false;
                }

                if (task_result.isoline == null)
                    numberOfNullIsolines++;

                // Writes by the result's own index, not the loop position.
                isolineArr[task_result.isolineIdx] = task_result.isoline;
            }

            // we need at least two isolines, because we would need at least two to compute the side surface
            if (isolineArr.Length - numberOfNullIsolines < 2)
                return false;
            return true;
        }

        /// <summary>
        /// Removes nulls while keeping order by walking backwards and shifting the tail left. For
        /// example, [a, null, b, null]: at i = 3 nothing moves; at i = 1 the array becomes [a, b,
        /// null, null]; 2 nulls are counted, so it resizes to [a, b].
        /// </summary>
        private void RemoveNullIsolines(ref FreeFormCurve[] isolineArr)
        {
            int nbIsolinesEliminated = 0;
            for (int i = isolineArr.Length - 1; i >= 0; i--)
            {
                if (isolineArr[i] == null)
                {
                    nbIsolinesEliminated++;
                    for (int j = i; j < isolineArr.Length - 1; j++)
                        isolineArr[j] = isolineArr[j + 1];
                }
            }

            System.Array.Resize(ref isolineArr, isolineArr.Length - nbIsolinesEliminated);
        }

        /// <summary>
        /// Checks each boundary pair (i - 1, i) for i = isolineNB, 2 * isolineNB, and so on. Pairs
        /// with a null isoline, or with fewer than two control points on either side, are skipped.
        /// A pair with length ratio outside 1 ± tol makes the method return false. Otherwise the
        /// shorter isoline is dropped; when the lengths are equal, the start one is dropped.
        /// </summary>
        private bool RemoveOverlappingIsolines(ref FreeFormCurve[] isolines)
        {
            int isolineNB = DebugModes.GetIsolineNumber();
            double tol = DebugModes.GetSameStartEndPointIsolineTolerance();

            int removedIsolines = 0;
            // After each removal, the tail holds copies of the last element, so the bound shrinks
            // by removedIsolines.
            for (int i = isolineNB; i < isolines.Length - removedIsolines; i += isolineNB)
            {
                var iso_end = isolines[i];
                var iso_start = isolines[i - 1];

                if (iso_end != null && iso_start != null)
                {
                    if (iso_end.ControlPoints.Count >= 2 && iso_start.ControlPoints.Count >= 2)
                    {
                        var ratio = iso_end.ApproximateLength / iso_start.ApproximateLength;

                        if (DoubleUtils.IsLessThan(1 - tol, ratio) && DoubleUtils.IsLessThan(ratio, 1 + tol))
                        {
                            // For example, with lengths 10 at i - 1 and 10.2 at i, the end one is
                            // not shorter, so offset is i - 1 and the length-10 isoline is
                            // removed.
                            int offset = i;
                            if (!DoubleUtils.IsLessThan(iso_end.ApproximateLength, iso_start.ApproximateLength))
                                offset = i - 1;

                            for (int j = offset; j < isolines.Length - 1; j++)
                                isolines[j] = isolines[j + 1];

                            removedIsolines++;
                            // The shift moved the next group back by one, so i-- keeps the next
                            // boundary at the right spot. For example, with isolineNB 3, after a
                            // removal at 2 the pair (5, 6) moves to (4, 5), and the next i is 5.
                            i--;
                        }
                        else
                            return false;
                    }
                }
            }

            // Drops the duplicated tail entries left by the shifts.
            System.Array.Resize(ref isolines, isolines.Length - removedIsolines);
            return true;
        }

        #region THREAD RUNNER METHODS
        /// <summary>
        /// The result's isolineIdx is controlPointIndex plus group index times the group's point
        /// count, matching the slot chosen in CreateIsolineComputationTasks. The two direction
        /// exceptions become error results; other exceptions are not caught here.
        /// </summary>
        private ComputeIsolineTaskResult ComputeIsolineForControlPointAt(int controlPointIndex, Autodesk.Revit.DB.Curve originatingEdge, 
            List<PointOnBar> startControlPoints, List<PointOnBar> endControlPoints, Autodesk.Revit.DB.Curve startRebarCurve,
            int controlPointsTaskIndex, IsolineThreadedComputationData itcData)
        {
            ComputeIsolineTaskResult result = new ComputeIsolineTaskResult();
            result.isolineIdx = controlPointIndex + controlPointsTaskIndex * startControlPoints.Count;

            FreeFormCurve currentIsoline = null;

            try
            {
                // The direction is computed from the originating edge at this start point, toward
                // the point's face, and passed into CreateIsoline.
                Autodesk.Revit.DB.XYZ direction = GetDirectionTowardsTheFace(itcData.UtilitiesInstance, originatingEdge, startControlPoints[controlPointIndex].XYZ, startControlPoints[controlPointIndex].FreeFormFace);

                currentIsoline = CreateIsoline(itcData.UtilitiesInstance, startControlPoints[controlPointIndex],
                endControlPoints[controlPointIndex], itcData.ReinforcedFaces, itcData.Offset, direction,
                startRebarCurve);
            }
            catch (DirectionExceptionForSwitchinFaces)
            {
                result.errorMessage = Properties.Resources.string_no_valid_direction_for_switch_face;
                result.throwedException = true;
                return result;
            }
            catch (DirectionExceptionForFirstStep)
            {
                result.errorMessage = Properties.Resources.string_no_valid_direction_for_isoline;
                result.throwedException = true;
                return result;
            }

            result.isoline = currentIsoline;
            return result;
        }

        /// <summary>
        /// Unlike the equal-count path, no direction or start curve is passed. A null isoline, or
        /// one with fewer than two control points, is returned as a null result without an error,
        /// so FilterTaskResults counts it as null.
        /// </summary>
        private ComputeIsolineTaskResult ComputeIsolineForControlPointWhenDifferentNbOfStartEndCurves(int controlPointIndex, PointOnBar startControlPoints, PointOnBar endControlPoints, IsolineThreadedComputationData itcData)
        {
            ComputeIsolineTaskResult result = new ComputeIsolineTaskResult();
            result.isolineIdx = controlPointIndex;

            try
            {
                FreeFormCurve currentIsoline = CreateIsoline(itcData.UtilitiesInstance, startControlPoints,
                        endControlPoints, itcData.ReinforcedFaces, itcData.Offset);

                if (currentIsoline == null || currentIsoline.ControlPoints.Count < 2)
                    return result;

                result.isoline = currentIsoline;
            }
            catch (DirectionExceptionForSwitchinFaces)
            {
                result.throwedException = true;
                result.errorMessage = Properties.Resources.string_no_valid_direction_for_switch_face;
                return result;
            }
            catch (DirectionExceptionForFirstStep)
            {
                result.throwedException = true;
                result.errorMessage = Properties.Resources.string_no_valid_direction_for_isoline;
                return result;
            }

            return result;
        }

        #endregion
    }
}

/*
 * Joins separate curve pieces into longer continuous chains by repeatedly matching their
 * endpoints. ConnectCurves merges FreeFormCurve control-point lists two at a time, taking the
 * closest pair of ends each time, until no pair is closer than DoubleUtils.SplitTreshold().
 * SplitIntoContinousCurveLoops groups IntersectionInfo items the same way but keeps them as
 * separate items: it grows the newest group from either end and opens a new group when nothing is
 * near. Both use the Connection record, which names the pair of nearest ends. Both reverse a piece
 * whenever its start meets a start or its end meets an end, so each chain keeps one direction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace FreeFormRebar
{
    public static class CurveCalculations
    {
        /// <summary>
        /// Result of one endpoint comparison: Points says which ends of the two pieces are nearest,
        /// or FailedToCalculate, and Distance is the gap between those ends.
        /// </summary>
        private struct Connection
        {
            public ShortestDistance Points;
            public double Distance;
            /// <summary>
            /// For two curves these are their positions in the list; for intersection groups
            /// StartIndex is always 0 and EndIndex is the candidate's position in the pool.
            /// </summary>
            public int StartIndex;
            public int EndIndex;
        }

        /// <summary>
        /// Works on the list passed in and returns it, so the caller's list is changed. Each pass
        /// merges one pair, removing two curves and adding one. The loop ends when no pair is
        /// within the threshold or only one curve is left. Null or empty input returns null.
        /// </summary>
        public static List<Curve> ConnectCurves(List<FreeFormCurve> arrCurves)
        {
            if (arrCurves is null || arrCurves.Count == 0)
                return null;

            if (arrCurves.Count == 1)
                return FreeFormCurveUtils.GetCurveList(arrCurves);

            bool merging = true;
            while (merging)
            {
                // Starting as FailedToCalculate makes the first pair compared be taken without a
                // distance test.
                var connection = new Connection
                {
                    Points = ShortestDistance.FailedToCalculate,
                };

                for (int i = 0; i < arrCurves.Count; i++)
                {
                    for (int j = i + 1; j < arrCurves.Count; j++)
                    {
                        var conn = GetDistanceBetweenCurves(arrCurves[i], arrCurves[j], i, j);
                        // Ends that meet within double.Epsilon cannot be beaten, so the search
                        // stops at the first such pair; the check after the inner loop then leaves
                        // the outer loop too.
                        if (conn.Points != ShortestDistance.FailedToCalculate && conn.Distance < double.Epsilon)
                        {
                            connection = conn;
                            break;
                        }
                        // && binds tighter than ||, so a result replaces the current best when
                        // there is no valid best yet, or when it is valid and strictly closer.
                        if (connection.Points == ShortestDistance.FailedToCalculate || conn.Distance < connection.Distance && conn.Points != ShortestDistance.FailedToCalculate)
                            connection = conn;
                    }
                    if (connection.Points != ShortestDistance.FailedToCalculate && connection.Distance < double.Epsilon)
                        break;
                }
                // Example: A from (0,0,0) to (1,0,0) and B from (1,0,0) to (2,0,0) give LastFirst
                // at distance 0 and merge into (0,0,0),(1,0,0),(2,0,0). With one curve left no
                // pair is compared, Points stays FailedToCalculate and merging stops.
                if (connection.Distance < DoubleUtils.SplitTreshold() && connection.Points != ShortestDistance.FailedToCalculate)
                    arrCurves = MergeCurves(arrCurves, connection);
                else
                    merging = false;
            }
            return FreeFormCurveUtils.GetCurveList(arrCurves);
        }

        /// <summary>
        /// Builds one control-point list that runs through the touching ends, reversing curve1 or
        /// curve2 so the joint lands in the middle. Then both curves in arrCurves are replaced by
        /// the merged curve.
        /// </summary>
        private static List<FreeFormCurve> MergeCurves(List<FreeFormCurve> arrCurves, Connection conn)
        {
            var curve1 = arrCurves[conn.StartIndex];
            var curve2 = arrCurves[conn.EndIndex];

            if (arrCurves is null || arrCurves.Count == 0)
                return null;

            if (arrCurves.Count == 1)
                return arrCurves;

            List<XYZ> arrPoints = new List<XYZ>();

            // FirstFirst means curve1's start meets curve2's start, so curve1 is walked backwards
            // into curve2. FirstLast means curve2 ends where curve1 starts, so curve2 goes first.
            // LastLast means curve2 is reversed to follow curve1.
            switch (conn.Points)
            {
                case ShortestDistance.FirstFirst:
                    arrPoints.AddRange(curve1.GetControlPointsReversed());
                    arrPoints.AddRange(curve2.ControlPoints);
                    break;

                case ShortestDistance.FirstLast:
                    arrPoints.AddRange(curve2.ControlPoints);
                    arrPoints.AddRange(curve1.ControlPoints);
                    break;

                case ShortestDistance.LastFirst:
                    arrPoints.AddRange(curve1.ControlPoints);
                    arrPoints.AddRange(curve2.ControlPoints);
                    break;

                case ShortestDistance.LastLast:
                    arrPoints.AddRange(curve1.ControlPoints);
                    arrPoints.AddRange(curve2.GetControlPointsReversed());
                    break;
            }
            // Removes the repeated joint point. Distinct drops every later point equal to an
            // earlier one under XyzEqualityComparer, anywhere in the list, and keeps first
            // occurrences in order.
            var arrPointsCleaned = arrPoints
                .Distinct(new XyzEqualityComparer())
                .ToList();

            var curve = FreeFormCurve.Create(arrPointsCleaned);

            // remove the two curves that were joined together and add the new, longer curve
            arrCurves.Remove(curve1);
            arrCurves.Remove(curve2);
            // The merged curve is appended last, so indices found in this pass no longer hold;
            // ConnectCurves compares all pairs again on its next pass.
            arrCurves.Add(curve);

            return arrCurves;
        }

        /// <summary>
        /// Tests the four end-to-end gaps between two free-form curves and keeps the smallest; the
        /// ends are the first and last control points. Null input gives FailedToCalculate with
        /// Distance 0.
        /// </summary>
        private static Connection GetDistanceBetweenCurves(FreeFormCurve curve1, FreeFormCurve curve2, int curve1Index, int curve2Index)
        {
            Connection conn;
            conn.StartIndex = curve1Index;
            conn.EndIndex = curve2Index;
            if (curve1 is null || curve2 is null)
            {
                conn.Points = ShortestDistance.FailedToCalculate;
                conn.Distance = 0;
                return conn;
            }

            // Each test uses strict <, so ties keep the earlier case in the order FirstFirst,
            // FirstLast, LastLast, LastFirst. For example, equal gaps of 1 at FirstFirst and
            // LastLast report FirstFirst.
            conn.Distance = curve1.GetEndPoint(0).DistanceTo(curve2.GetEndPoint(0));
            conn.Points = ShortestDistance.FirstFirst;

            var dist = curve1.GetEndPoint(0).DistanceTo(curve2.GetEndPoint(1));
            if (dist < conn.Distance)
            {
                conn.Distance = dist;
                conn.Points = ShortestDistance.FirstLast;
            }

            dist = curve1.GetEndPoint(1).DistanceTo(curve2.GetEndPoint(1));
            if (dist < conn.Distance)
            {
                conn.Distance = dist;
                conn.Points = ShortestDistance.LastLast;
            }

            dist = curve1.GetEndPoint(1).DistanceTo(curve2.GetEndPoint(0));
            if (dist < conn.Distance)
            {
                conn.Distance = dist;
                conn.Points = ShortestDistance.LastFirst;
            }

            return conn;
        }

        /// <summary>
        /// Same four-gap test for Revit curves, with GetEndPoint(0) as the start and GetEndPoint(1)
        /// as the end. SplitIntoContinousCurveLoops uses it to compare two single curves directly.
        /// </summary>
        private static Connection GetDistanceBetweenCurves(Curve curve1, Curve curve2, int curve1Index, int curve2Index)
        {
            Connection conn;
            conn.StartIndex = curve1Index;
            conn.EndIndex = curve2Index;
            if (curve1 is null || curve2 is null)
            {
                conn.Points = ShortestDistance.FailedToCalculate;
                conn.Distance = 0;
                return conn;
            }

            conn.Distance = curve1.GetEndPoint(0).DistanceTo(curve2.GetEndPoint(0));
            conn.Points = ShortestDistance.FirstFirst;

            var dist = curve1.GetEndPoint(0).DistanceTo(curve2.GetEndPoint(1));
            if (dist < conn.Distance)
            {
                conn.Distance = dist;
                conn.Points = ShortestDistance.FirstLast;
            }

            dist = curve1.GetEndPoint(1).DistanceTo(curve2.GetEndPoint(1));
            if (dist < conn.Distance)
            {
                conn.Distance = dist;
                conn.Points = ShortestDistance.LastLast;
            }

            dist = curve1.GetEndPoint(1).DistanceTo(curve2.GetEndPoint(0));
            if (dist < conn.Distance)
            {
                conn.Distance = dist;
                conn.Points = ShortestDistance.LastFirst;
            }

            return conn;
        }

        /// <summary>
        /// Compares a candidate against a whole group treated as one chain. The group's start is
        /// the start of its first curve and its end is the end of its last curve; this holds
        /// because AddIntersectionToGroup keeps members oriented head to tail. A null or empty
        /// group, or a null candidate, gives FailedToCalculate.
        /// </summary>
        private static Connection GetDistanceBetweenIntersectionLists(List<IntersectionInfo> orderedList, IntersectionInfo curveToTest, int curveIndex)
        {
            Connection conn;
            conn.StartIndex = 0;
            conn.EndIndex = curveIndex;
            if (orderedList is null || curveToTest is null || orderedList.Count == 0)
            {
                conn.Points = ShortestDistance.FailedToCalculate;
                conn.Distance = 0;
                return conn;
            }

            conn.Distance = orderedList[0].CurveTrf.GetEndPoint(0).DistanceTo(curveToTest.CurveTrf.GetEndPoint(0));
            conn.Points = ShortestDistance.FirstFirst;

            var dist = orderedList[0].CurveTrf.GetEndPoint(0).DistanceTo(curveToTest.CurveTrf.GetEndPoint(1));
            if (dist < conn.Distance)
            {
                conn.Distance = dist;
                conn.Points = ShortestDistance.FirstLast;
            }

            // Tests against the end of the group's last curve, not orderedList[0].
            dist = orderedList[orderedList.Count - 1].CurveTrf.GetEndPoint(1).DistanceTo(curveToTest.CurveTrf.GetEndPoint(1));
            if (dist < conn.Distance)
            {
                conn.Distance = dist;
                conn.Points = ShortestDistance.LastLast;
            }

            dist = orderedList[orderedList.Count - 1].CurveTrf.GetEndPoint(1).DistanceTo(curveToTest.CurveTrf.GetEndPoint(0));
            if (dist < conn.Distance)
            {
                conn.Distance = dist;
                conn.Points = ShortestDistance.LastFirst;
            }

            return conn;
        }

        /// <summary>
        /// split tested curves into continous loops of curves
        /// </summary>
        public static List<List<IntersectionInfo>> SplitIntoContinousCurveLoops(List<IntersectionInfo> arrIntersection)
        {
            // Pieces are chained greedily: the newest group takes whichever remaining piece is
            // nearest to either of its ends. Earlier groups are never extended again once a new
            // group opens.
            var retList = new List<List<IntersectionInfo>>();
            if (arrIntersection is null)
                return null;

            //remove all intersection with no curves
            arrIntersection = arrIntersection.Where(x => x.CurveTrf != null).ToList();

            // Returns null, not an empty list, when no item with a curve remains.
            if (arrIntersection.Count == 0)
            {
                return null;
            }
            if (arrIntersection.Count == 1)
            {
                retList.Add(arrIntersection);
                return retList;
            }

            // Runs after the single-item check, so duplicates are removed only when there are two
            // or more pieces; the first of each matching pair is kept.
            IntersectionInfoUtils.removeDuplicateCurves(ref arrIntersection);

            // The first remaining piece starts the first group and is taken out of the pool.
            retList.Add(new List<IntersectionInfo>());
            retList[0].Add(arrIntersection[0]);
            arrIntersection.RemoveAt(0);

            // With exactly two pieces the pair is compared directly as curves and the method
            // returns here, so the general loop below never sees them.
            if (arrIntersection.Count == 1)
            {
                var testConn = GetDistanceBetweenCurves(retList[0][0].CurveTrf, arrIntersection[0].CurveTrf, 0, 0);

                if (testConn.Distance < DoubleUtils.SplitTreshold())
                {
                    switch (testConn.Points)
                    {
                        case ShortestDistance.FailedToCalculate: break;
                        case ShortestDistance.FirstFirst:
                            // Start meets start: the added piece has both its working and original
                            // curves reversed and goes before the first piece, so the group still
                            // runs head to tail.
                            arrIntersection[0].CurveTrf = arrIntersection[0].CurveTrf.CreateReversed();
                            arrIntersection[0].OriginalIntersectionTrf = arrIntersection[0].OriginalIntersectionTrf.CreateReversed();
                            retList[0].Insert(0, arrIntersection[0]);
                            break;
                        case ShortestDistance.FirstLast:
                            retList[0].Insert(0, arrIntersection[0]);
                            break;
                        case ShortestDistance.LastFirst:
                            retList[0].Add(arrIntersection[0]);
                            break;
                        case ShortestDistance.LastLast:
                            arrIntersection[0].CurveTrf = arrIntersection[0].CurveTrf.CreateReversed();
                            arrIntersection[0].OriginalIntersectionTrf = arrIntersection[0].OriginalIntersectionTrf.CreateReversed();
                            retList[0].Add(arrIntersection[0]);
                            break;
                    }
                }
                else
                {
                    // The pieces are too far apart, so the second piece becomes its own group.
                    retList.Add(arrIntersection);
                }
                return retList;
            }

            // Each pass removes one piece from the pool, so the loop runs once per remaining
            // piece.
            while (arrIntersection.Count > 0)
            {
                var conn = GetDistanceBetweenIntersectionLists(retList[retList.Count - 1], arrIntersection[0], 0);

                // Scans every remaining piece for the one nearest to either end of the newest
                // group; ties keep the lower index.
                for (int j = 1; j < arrIntersection.Count; j++)
                {
                    var testConn = GetDistanceBetweenIntersectionLists(retList[retList.Count - 1], arrIntersection[j], j);
                    if (conn.Points == ShortestDistance.FailedToCalculate || testConn.Distance < conn.Distance && testConn.Points != ShortestDistance.FailedToCalculate)
                        conn = testConn;
                }
                // Example with threshold t: if the nearest piece is 2t away, a new group opens
                // with arrIntersection[0], the first piece in the pool, which is not necessarily
                // the nearest one.
                if (conn.Distance < DoubleUtils.SplitTreshold())
                {
                    retList[retList.Count - 1] = AddIntersectionToGroup(retList[retList.Count - 1], arrIntersection[conn.EndIndex], conn.Points);
                    arrIntersection.RemoveAt(conn.EndIndex);
                }
                else
                {
                    retList.Add(new List<IntersectionInfo>());
                    retList[retList.Count - 1].Add(arrIntersection[0]);
                    arrIntersection.RemoveAt(0);
                }
            }
            return retList;
        }

        /// <summary>
        /// Places a piece at the matching end of a group. When two starts or two ends meet, the
        /// piece's CurveTrf and OriginalIntersectionTrf are reversed in place. FailedToCalculate
        /// matches no case and leaves the group unchanged. Returns the same list it was given.
        /// </summary>
        private static List<IntersectionInfo> AddIntersectionToGroup(List<IntersectionInfo> list, IntersectionInfo intersectionInfo, ShortestDistance points)
        {
            switch (points)
            {
                case ShortestDistance.FirstFirst:
                    intersectionInfo.CurveTrf = intersectionInfo.CurveTrf.CreateReversed();
                    intersectionInfo.OriginalIntersectionTrf = intersectionInfo.OriginalIntersectionTrf.CreateReversed();
                    list.Insert(0, intersectionInfo);
                    break;
                case ShortestDistance.FirstLast:
                    list.Insert(0, intersectionInfo);
                    break;
                case ShortestDistance.LastFirst:
                    list.Add(intersectionInfo);
                    break;
                case ShortestDistance.LastLast:
                    intersectionInfo.CurveTrf = intersectionInfo.CurveTrf.CreateReversed();
                    intersectionInfo.OriginalIntersectionTrf = intersectionInfo.OriginalIntersectionTrf.CreateReversed();
                    list.Add(intersectionInfo);
                    break;
            }
            return list;
        }
    }
}

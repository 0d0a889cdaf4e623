using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FreeFormRebar
{
    public class BarIntersection
    {
        /// <summary>
        /// If true, intersection is a point on bar curve. Otherwise, it is a point on face boundray
        /// </summary>
        public bool OnCurve { get; set; }

        /// <summary>
        /// Intersection results' KEY is the transform with this bar,  VALUE is the free form face
        /// </summary>
        public KeyValuePair<IntersectionResult, FreeFormFace> CurveIntersection { get; set; }


        /// <summary>
        /// Get the trim location index in a bar (on the bar's each curve, get the project xyz, if the intersection result's xyz is same as 
        /// the project xyz, that means the intersection is on current curve. Return the index);
        /// </summary>
        /// <param name="bar"></param>
        /// <returns></returns>
        public int CurveIndex(IList<Curve> bar)
        {
            // The hit point is stored in the face's own coordinates, so it is moved to world
            // coordinates before it can be compared with the bar curves.
            XYZ intersectionResultXYZPoint = CurveIntersection.Value.Transform.OfPoint(CurveIntersection.Key.XYZPoint);
            for (int i = 0; i < bar.Count; i++)
            {
                // Project returns the closest point on the curve, so a match within tolerance
                // means the hit lies on this curve; with curves that share an end point, the first
                // one in the list wins.
                IntersectionResult TrimPlaneIntersection = bar[i].Project(intersectionResultXYZPoint);
                if (TrimPlaneIntersection is not null && TrimPlaneIntersection.XYZPoint.IsAlmostEqualTo(intersectionResultXYZPoint))
                {
                    return i;
                }
            }

            // -1 means the point lies on none of the curves, and RemoveExcessCurves then rejects
            // it.
            return -1;
        }


        /// <summary>
        /// For same results on different start or end curves, only keep the item that has the least curve count trimming before it
        /// For instance, if bar has 5 curves.  The kept intersection is on the 1st curve, then the end trim should only trim 1 curve
        /// </summary>
        /// <param name="CurrentBar"></param>
        /// <param name="iEnd">0:start; 1: end</param>
        /// <returns></returns>
        public bool RemoveExcessCurves(IList<Curve> CurrentBar, int iEnd)
        {
            // For the end side the index counts from the last curve. With 5 curves and a hit on
            // index 3, the result is 5 - 3 - 1 = 1, so one curve is cut from the end. When
            // CurveIndex returns -1, the end side gets Count, which the range check below rejects.
            int iTrimIndex = iEnd == 0 ? this.CurveIndex(CurrentBar) : CurrentBar.Count - this.CurveIndex(CurrentBar) - 1;
            if (iTrimIndex < 0 || iTrimIndex >= CurrentBar.Count)
            {
                return false;
            }

            // Each step removes whichever curve is currently outermost on that end, so after
            // iTrimIndex steps the hit curve is the outermost one. The curve itself is kept and is
            // not cut at the point.
            for (int i = 0; i < iTrimIndex; i++)
            {
                CurrentBar.RemoveAt(iEnd == 0 ? 0 : CurrentBar.Count - 1);
            }

            return true;
        }

        /// <summary>
        /// The intersection result is in the free form's traming plane coordinate. If need to get the WCS result, need to 
        /// Transform it firstly
        /// </summary>
        /// <returns></returns>
        public XYZ GetWCSPoint()
        {
            return CurveIntersection.Value.Transform.OfPoint(CurveIntersection.Key.XYZPoint);
        }

        public XYZ WCSPoint
        {
            get
            {
                // It returns null instead of throwing when no intersection result has been set.
                // GetWCSPoint has no such check.
                if (CurveIntersection.Key is not null)
                {
                    return CurveIntersection.Value.Transform.OfPoint(CurveIntersection.Key.XYZPoint);
                }

                return null;
            }
        }
    }
}

/*
 * Orders bar intersections for trimming one end of a bar, measuring each from that end. On-curve
 * intersections are measured along the bar's curves and the others in a straight line from the end
 * point. The comparer ranks every on-curve result ahead of the off-curve ones.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace FreeFormRebar
{
    class ResultComparer : IComparer<BarIntersection>
    {
        int iEnd = -1;

        private XYZ anchorPoint;
        private IList<Curve> curves;

        /// <summary>
        /// An iEnd of 0 anchors at the start point of the first curve, and any other value at the
        /// end point of the last curve. If GetEndPoint throws, an unbound curve falls back to end
        /// 0; for a bound curve anchorPoint stays null.
        /// </summary>
        public ResultComparer(IList<Curve> curves, int iEnd)
        {
            var index = iEnd == 0 ? 0 : curves.Count - 1;

            try
            {
                anchorPoint = curves[index].GetEndPoint(iEnd);
            }
            catch
            {
                if (!curves[index].IsBound)
                {
                    anchorPoint = curves[index].GetEndPoint(0);
                }
            }

            this.curves = curves;
            this.iEnd = iEnd;
        }


        public int Compare(BarIntersection x, BarIntersection y)
        {
            // Intersection points are in the face's coordinates and are mapped to world
            // coordinates before measuring.
            XYZ Xpoint = x.CurveIntersection.Value.Transform.OfPoint(x.CurveIntersection.Key.XYZPoint);
            XYZ Ypoint = y.CurveIntersection.Value.Transform.OfPoint(y.CurveIntersection.Key.XYZPoint);

            double distanceX = double.NaN;
            if (x.OnCurve)
            {
                distanceX = CurveUtils.distanceAlongSuccesiveCurvesBetweenPoints(curves, Xpoint, x.CurveIndex(curves), iEnd);
            }

            else
            {
                distanceX = anchorPoint.DistanceTo(Xpoint);
            }

            double distanceY = double.NaN;
            if (y.OnCurve)
            {
                distanceY = CurveUtils.distanceAlongSuccesiveCurvesBetweenPoints(curves, Ypoint, y.CurveIndex(curves), iEnd);
            }
            else
            {
                distanceY = anchorPoint.DistanceTo(Ypoint);
            }

            // A NaN distance sorts after any number; x is checked first, so two NaN distances give
            // 1, not 0.
            if (double.IsNaN(distanceX))
            {
                return 1;
            }

            if (double.IsNaN(distanceY))
            {
                return -1;
            }

            // On-curve results sort descending: distances 5 and 2 give -1, so 5 ranks first.
            // Off-curve results sort ascending, nearest the anchor first.
            if (x.OnCurve)
            {
                if (x.OnCurve == y.OnCurve)
                {
                    if (distanceX < distanceY)
                    {
                        return 1;
                    }
                    else if (distanceX > distanceY)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                return -1;
            }
            else //!x.OnCurve
            {
                if (x.OnCurve == y.OnCurve)
                {
                    if (distanceX < distanceY)
                    {
                        return -1;
                    }
                    else if (distanceX > distanceY)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 1;
                }
            }

        }
    }
}

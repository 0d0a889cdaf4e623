/*
 * Holds the curve lists of the bars in a set, added in order one bar at a time, and derives handle
 * positions from them by choosing a bar by its index and a point at a fraction of that bar's
 * length; each property returns null while no bar has been added.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace FreeFormRebar
{
    public class RebarHandlePositioner
    {
        List<IList<Curve>> rebars;

        public RebarHandlePositioner()
        {
            rebars = new List<IList<Curve>>();
        }

        public void AddRebar(IList<Curve> barGeometry)
        {
            rebars.Add(barGeometry);
        }

        public XYZ ReinforcedHandle
        {
            get
            {
                if (rebars == null || rebars.Count == 0)
                    return null;

                // Picks the middle bar, rounding down: 4 bars give index 1, 5 bars give index 2.
                int middleBarIndex = (rebars.Count - 1) / 2;
                return GetPointOnCurve(rebars[middleBarIndex], 0.5);
            }
        }

        public XYZ AlignedHandleStart
        {
            get
            {
                if (rebars == null || rebars.Count == 0)
                    return null;

                // With one or two bars, 0.45 here and 0.65 or the last bar in AlignedHandleEnd
                // keep the start and end handles at different points.
                if (rebars.Count == 1 || rebars.Count == 2)
                    return GetPointOnCurve(rebars[0], 0.45);

                return GetPointOnCurve(rebars[0], 0.5);
             }
        }

        public XYZ AlignedHandleEnd
        {
            get
            {
                if (rebars == null || rebars.Count == 0)
                    return null;

                if (rebars.Count == 1)
                    return GetPointOnCurve(rebars[0], 0.65);

                return GetPointOnCurve(rebars[rebars.Count - 1], 0.5);
            }
        }

        public XYZ StartHandle
        {
            get
            {
                if (rebars == null || rebars.Count == 0)
                    return null;

                // Both end handles come from the first bar only.
                return rebars[0][0].GetEndPoint(0);
            }
        }

        public XYZ EndHandle
        {
            get
            {
                if (rebars == null || rebars.Count == 0)
                    return null;

                return rebars[0][rebars[0].Count - 1].GetEndPoint(1);
            }
        }

        private XYZ GetPointOnCurve(IList<Curve> barGeometry, double paramStep)
        {
            if (barGeometry == null || barGeometry.Count == 0)
                return null;

            double lenghtBarGeometry = FreeFormCurveUtils.GetTotalLenght(barGeometry);

            double lengthParam = paramStep * lenghtBarGeometry;

            double currentSum = 0.0;

            for (int i = 0; i < barGeometry.Count; i++)
            {
                // Walks the curves, summing their lengths until the one that holds the target
                // length is reached; for curves of lengths 4 and 6 and a step of 0.5, the target 5
                // passes the first curve and is evaluated at (5-4)/6 on the second.
                if (lengthParam > (currentSum + barGeometry[i].ApproximateLength))
                {
                    currentSum += barGeometry[i].ApproximateLength;
                    continue;
                }
                
                return barGeometry[i].Evaluate((lengthParam - currentSum) / barGeometry[i].ApproximateLength, true);
            }

            // Reached only when the target lies beyond the summed curve lengths.
            return null;
        }
    }
}

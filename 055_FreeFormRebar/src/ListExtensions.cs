/*
 * Extension helpers for rebar geometry: they read an inclusive index range from a list, sum the
 * chord length through control points, wrap each curve of a bar in a BentCurve with a shared
 * bending radius, and measure the planar angle between two points. They also turn a bar's curves
 * or a point list into CAD command text. Each text builder appends lines to one StringBuilder per
 * call, writes every coordinate with invariant culture, and ends with an empty line.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using Autodesk.Revit.DB;

namespace FreeFormRebar
{
    public static class ListExtensions
    {
        /// <summary>
        /// Both bounds are inclusive and items are yielded lazily; for example, fromIndex 2 and
        /// toIndex 4 yield items 2, 3 and 4, while fromIndex greater than toIndex yields nothing.
        /// Indexes are not checked against Count.
        /// </summary>
        public static IEnumerable<TSource> IndexRange<TSource>(this IList<TSource> source, int fromIndex, int toIndex)
        {
            var currIndex = fromIndex;
            while (currIndex <= toIndex)
            {
                yield return source[currIndex]; currIndex++;
            }
        }

        public static double computeApproximateLength(this IList<XYZ> controlPoints)
        {
            // Fewer than two points form no segment, so the length is zero.
            if (controlPoints == null || controlPoints.Count <  2) return 0.0;
            double length = 0.0;
            for (int i = 1; i < controlPoints.Count; i++)
            {
                // Adds straight segment lengths; for example, (0,0,0), (3,4,0), (3,4,2) gives 5 +
                // 2 = 7.
                length += controlPoints[i - 1].DistanceTo(controlPoints[i]);
            }
            return length;
        }

        /// <summary>
        /// Returns null for a null or empty bar; otherwise returns one BentCurve per curve, in
        /// order, all with the same radius.
        /// </summary>
        public static IList<BentCurve>? toBentBar(this IList<Curve> bar, double bendingRadius)
        {
            IList<BentCurve> bentBar = new List<BentCurve>();
            if (bar != null && bar.Count > 0)
            {
                for (int i = 0; i < bar.Count; i++)
                {
                    bentBar.Add(new BentCurve(bar[i], bendingRadius));
                }
            }
            else return null;

            if (bentBar.Count == 0) return null;
            else return bentBar;

        }

        /// <summary>
        /// Uses only X and Y of the vector from v1 to v2 and ignores Z; the result lies in -π to π,
        /// so (0,0) to (0,1) gives π/2.
        /// </summary>
        public static double angleInRadTo(this XYZ v1, XYZ v2)
        {
            return Math.Atan2(v2.Y - v1.Y, v2.X - v1.X);
        }

        // This function returns the angle in degree from "v1" to "v2"
        public static double angleInDegTo(this XYZ v1, XYZ v2)
        {
            // Converts the radian result to degrees, so π/2 becomes 90.
            return angleInRadTo(v1, v2) * 180 / Math.PI;
        }

        /// <summary>
        /// Handles lines, arcs and Hermite splines; a curve of any other type adds no text, and a
        /// null or empty bar gives an empty string.
        /// </summary>
        public static string toCadCoo(this IList<Curve> bar)
        {
            if (bar == null || bar.Count == 0) return "";
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < bar.Count; i++)
            {
                Line? line = bar[i] as Line;
                Arc? arc;
                HermiteSpline? spl; 

                if (line != null)
                {
                    sb.AppendLine("ucs w l ");
                    // Writes the start point, then the end point with a trailing space.
                    sb.AppendLine(string.Join(",", bar[i].GetEndPoint(0).X.ToString(CultureInfo.InvariantCulture), bar[i].GetEndPoint(0).Y.ToString(CultureInfo.InvariantCulture), bar[i].GetEndPoint(0).Z.ToString(CultureInfo.InvariantCulture)));
                    sb.AppendLine(string.Join(",", bar[i].GetEndPoint(1).X.ToString(CultureInfo.InvariantCulture), bar[i].GetEndPoint(1).Y.ToString(CultureInfo.InvariantCulture), bar[i].GetEndPoint(1).Z.ToString(CultureInfo.InvariantCulture)) + " ");
                }
                else if ((arc = bar[i] as Arc) != null)
                {
                    XYZ start = arc.GetEndPoint(0);
                    XYZ end = arc.GetEndPoint(1);
                    // Normalized parameter 0.5 gives the point halfway along the arc, so the arc
                    // is passed as three points.
                    XYZ mid = arc.Evaluate(0.5, true);
                    XYZ center = arc.Center;
                    XYZ normal = arc.Normal.Normalize();
                    // Builds the arc's local frame, with its origin at the centre and its axes
                    // along the arc's X and Y directions and its normal.
                    Transform newTrf = Transform.Identity;                    
                    newTrf.Origin = center;
                    newTrf.BasisX = arc.XDirection;
                    newTrf.BasisY = arc.YDirection;
                    newTrf.BasisZ = normal;

                    // Defines a user coordinate system by three points: the origin, origin plus X,
                    // and origin plus Y.
                    sb.AppendLine("ucs n 3point " + string.Join(",", newTrf.Origin.X.ToString(CultureInfo.InvariantCulture), newTrf.Origin.Y.ToString(CultureInfo.InvariantCulture), newTrf.Origin.Z.ToString(CultureInfo.InvariantCulture)) + " " + string.Join(",", (newTrf.Origin + newTrf.BasisX).X.ToString(CultureInfo.InvariantCulture), (newTrf.Origin + newTrf.BasisX).Y.ToString(CultureInfo.InvariantCulture), (newTrf.Origin + newTrf.BasisX).Z.ToString(CultureInfo.InvariantCulture)) + " " + string.Join(",", (newTrf.Origin + newTrf.BasisY).X.ToString(CultureInfo.InvariantCulture), (newTrf.Origin + newTrf.BasisY).Y.ToString(CultureInfo.InvariantCulture), (newTrf.Origin + newTrf.BasisY).Z.ToString(CultureInfo.InvariantCulture)));
                    // Maps start, mid and end into the local frame and writes only X and Y,
                    // because these points lie in the arc's plane.
                    sb.AppendLine("arc " + string.Join(",", newTrf.Inverse.OfPoint(start).X.ToString(CultureInfo.InvariantCulture), newTrf.Inverse.OfPoint(start).Y.ToString(CultureInfo.InvariantCulture)) + " " + string.Join(",", newTrf.Inverse.OfPoint(mid).X.ToString(CultureInfo.InvariantCulture), newTrf.Inverse.OfPoint(mid).Y.ToString(CultureInfo.InvariantCulture)) + " " + string.Join(",", newTrf.Inverse.OfPoint(end).X.ToString(CultureInfo.InvariantCulture), newTrf.Inverse.OfPoint(end).Y.ToString(CultureInfo.InvariantCulture)));
                    // Returns to the world system so that later curves use world coordinates.
                    sb.AppendLine("ucs w ");
                }
                else if ((spl = bar[i] as HermiteSpline) != null)
                {
                    // Exports the spline's control points, not its tangents; the header goes
                    // before the first point and a space follows the last.
                    List<XYZ> points = spl.ControlPoints.ToList();
                    for (int k = 0; k < points.Count; k++)
                    {
                        if (k == 0) sb.AppendLine("spl ");
                        if (k == points.Count - 1) sb.AppendLine(string.Join(",", points[k].X.ToString(CultureInfo.InvariantCulture), points[k].Y.ToString(CultureInfo.InvariantCulture), points[k].Z.ToString(CultureInfo.InvariantCulture) + " "));
                        else sb.AppendLine(string.Join(",", points[k].X.ToString(CultureInfo.InvariantCulture), points[k].Y.ToString(CultureInfo.InvariantCulture), points[k].Z.ToString(CultureInfo.InvariantCulture)));
                    }
                }
            }
            // An empty line closes the final command.
            sb.AppendLine("");
            return sb.ToString();
        }

        public static string toCadCoo(this IList<XYZ> points)
        {
            if (points == null || points.Count == 0) return "";
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < points.Count; i++)
            {
                // The header is written once, before the first point.
                if (i == 0) sb.AppendLine("3dpoly");
                sb.AppendLine(string.Join(",", points[i].X.ToString(CultureInfo.InvariantCulture), points[i].Y.ToString(CultureInfo.InvariantCulture), points[i].Z.ToString(CultureInfo.InvariantCulture)));
                sb.AppendLine(string.Join(",", points[i].X.ToString(CultureInfo.InvariantCulture), points[i].Y.ToString(CultureInfo.InvariantCulture), points[i].Z.ToString(CultureInfo.InvariantCulture)));
            }
            sb.AppendLine("");
            return sb.ToString();
        }
    }
}

using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ReinforcementUtilities
{
    /// <summary>
    /// Tolerance-based vector, comparison, outline and plane helpers for bending detail geometry.
    /// </summary>
    public static class MathUtils
    {
        /// <summary>
        /// About 0.1 degree in radians (pi/1800). It is used as the sine tolerance in the
        /// orthogonality test.
        /// </summary>
        public const double ANGLE_EPS = 0.0017453292519943296;  // for acos
        public const double DOUBLE_EPS = 1.0e-9;         // for equality 
        public const double DOUBLE_EPS_SQUARE = 1.0e-18;    // used to check the vector length square
        public const double PI = 3.14159265358979;
        public const double DOUBLE_PI = 2 * PI;
        public const double tooShortCurve = 0.0025602645572916664;
        public const double VERTEX_EPS = 0.0005233832795;

        /// <summary>
        /// Returns the transform T such that T * before == after. before must be invertible.
        /// </summary>
        public static Transform findTransformTo(this Transform before, Transform after)
        {
            Transform beforeInverse = before.Inverse;
            return (after.Multiply(beforeInverse));
        } 
        /**
         * Transform a Curve:
         * - call Curve.CreateTransformed() in the general case
         * - create a Line bound by transformed points if the transform is not conformal and the original is a bound line
         */
        public static Curve TransformCurve(this Curve curve, Transform trf)
        {
            // A non-conformal transform is applied only to bound lines, by moving their endpoints.
            // Any other curve gives null, and callers must handle that.
            if (trf.IsConformal)
                return curve.CreateTransformed(trf);

            Line line = curve as Line;
            if (line == null || !line.IsBound)
                return null;

            XYZ pnt0 = trf.OfPoint(line.GetEndPoint(0));
            XYZ pnt1 = trf.OfPoint(line.GetEndPoint(1));

            return Line.CreateBound(pnt0, pnt1);
        }

        // check if ortho.
        public static bool IsOrthogonalTo(this XYZ a, XYZ b)
        {
            double dotProduct = a.DotProduct(b);
            double firstLenSq = a.DotProduct(a);
            double secLenSq = b.DotProduct(b);

            // The test is on squared values: it passes when |cos| is below ANGLE_EPS, i.e. the
            // angle is within about 0.1 degree of 90 degrees. Zero-length vectors count as
            // orthogonal.
            return (dotProduct * dotProduct) < (firstLenSq * ANGLE_EPS * secLenSq * ANGLE_EPS);
        }
        public static bool IsParallelTo(this XYZ a, XYZ b)
        {
            double aaLenSquare = a.DotProduct(a);
            double bbLenSquare = b.DotProduct(b);
            double dotprod = a.DotProduct(b);
            // A near-zero vector is never parallel to anything here, unlike in IsOrthogonalTo.
            if (aaLenSquare < DOUBLE_EPS_SQUARE || bbLenSquare < DOUBLE_EPS_SQUARE)
                return false;

            double cosSquare = dotprod / aaLenSquare * (dotprod / bbLenSquare);

            // The threshold is cos^2 of about 0.1 degree, so vectors pointing in opposite
            // directions also count as parallel.
            return (cosSquare >= 0.99999695382580210394);
        }


        /// <summary>
        /// Returns 1 for the same direction, -1 for opposite directions, and 0 for not parallel or
        /// a near-zero vector.
        /// </summary>
        public static int IsParallelApproxTo(this XYZ a, XYZ b)
        {
            double aaLenSquare = a.DotProduct(a);
            double bbLenSquare = b.DotProduct(b);
            if (aaLenSquare < DOUBLE_EPS_SQUARE || bbLenSquare < DOUBLE_EPS_SQUARE)
                return 0;

            double dotprod = a.DotProduct(b);
            if (dotprod * dotprod < 0.99999695382580210394 * aaLenSquare * bbLenSquare)
                return 0;

            if (dotprod > 0.0)
                return 1;

            return -1;
        }

        public static bool AlmostEqual(this double aa, double bb)
        {
            // Relative tolerance: 1000 and 1000.000001 are equal here. Two values that are both
            // near zero always compare equal.
            double total = Math.Abs(aa) + Math.Abs(bb);
            if (total < DOUBLE_EPS)
                return true;

            return (Math.Abs(aa - bb) <= total * DOUBLE_EPS);
        }

        /// <summary>
        /// A greater than equal operation on double. 
        /// </summary>
        public static bool isGreaterThanOrAlmostEqual(this double aa, double bb)
        {
            return (aa > bb || AlmostEqual(aa, bb));
        }

        /// <summary>
        /// A strictly greater than operation on double. 
        /// </summary>
        public static bool isStrictlyGreatherThan(this double aa, double bb)
        {
            return (aa > bb) && !AlmostEqual(aa, bb);
        }

        /// <summary>
        ///  A less than or equal operation on double.
        /// </summary>
        public static bool isLessOrAlmostEqualThan(this double aa, double bb)
        {
            return (aa < bb || AlmostEqual(aa, bb));
        }

        /// <summary>
        ///  A strictly lessThan operation on doubles. 
        /// </summary>
        public static bool isStrictlyLessThan(this double aa, double bb)
        {
            return (aa < bb) && !AlmostEqual(aa, bb);
        }

        public static double getHeightInXY(this Outline outline)
        {
            return outline.MaximumPoint.Y - outline.MinimumPoint.Y;
        }

        public static double getWidthInXY(this Outline outline)
        {
            return outline.MaximumPoint.X - outline.MinimumPoint.X;
        }

        /**
         * Transform the outline by a given Transform.
         */
        public static void Transform(this Outline outline, Transform trf)
        {
            // An axis-aligned box under rotation grows: all 8 corners are transformed and their
            // per-axis min and max are taken.
            if (trf.IsIdentity)
                return;

            XYZ[] minmax = new XYZ[2];
            minmax[0] = outline.MinimumPoint;
            minmax[1] = outline.MaximumPoint;

            // compute all new extreme points after transformation and take new outline bounds from them
            XYZ[] newminmax = new XYZ[2];
            int i = 0;
            for (int i0 = 0; i0 < 2; ++i0)
            for (int i1 = 0; i1 < 2; ++i1)
            for (int i2 = 0; i2 < 2; ++i2)
            {
                XYZ pnt = trf.OfPoint(new XYZ(minmax[i0][0], minmax[i1][1], minmax[i2][2]));
                // The first corner sets both bounds, and later corners only widen them.
                if (i == 0)
                    newminmax[0] = newminmax[1] = pnt;
                else
                {
                    for (int ic = 0; ic < 3; ++ic)
                    {
                        bool r0 = ic == 0, r1 = ic == 1, r2 = ic == 2;

                        if (newminmax[0][ic] > pnt[ic])
                            newminmax[0] = new XYZ(r0 ? pnt[ic] : newminmax[0][0],
                                r1 ? pnt[ic] : newminmax[0][1], r2 ? pnt[ic] : newminmax[0][2]);
                        if (newminmax[1][ic] < pnt[ic])
                            newminmax[1] = new XYZ(r0 ? pnt[ic] : newminmax[1][0],
                                r1 ? pnt[ic] : newminmax[1][1], r2 ? pnt[ic] : newminmax[1][2]);
                    }
                }
                ++i;
            }

            outline.MinimumPoint = newminmax[0];
            outline.MaximumPoint = newminmax[1];
        }

        /**
         * Project a vector to the plane defined by the given position and normal vector.
         * This function is equivalent to a projection along the plane z vector.
         */
        public static XYZ projectVectorOnPlane(XYZ vec, XYZ planeNorm, XYZ planeOrigin)
        {
            // planeNorm and vec are orthogonal
            if (planeNorm.IsOrthogonalTo(vec))
                return vec;

            // otherwise, we build the plane and project 2 points along the vector
            Plane plane = Plane.CreateByNormalAndOrigin(planeNorm, planeOrigin);

            // The vector is placed at the world origin, and both ends are projected onto the
            // plane. Only the difference of the projected ends matters.
            XYZ pnt0 = new XYZ();
            XYZ pnt1 = pnt0 + vec;

            UV pnt0Proj = new UV();
            UV pnt1Proj = new UV();
            double pntDist = 0.0;

            // project the points along the vector into the plane
            plane.Project(pnt0, out pnt0Proj, out pntDist);
            plane.Project(pnt1, out pnt1Proj, out pntDist);

            XYZ pnt0After = plane.evaluate(pnt0Proj);
            XYZ pnt1After = plane.evaluate(pnt1Proj);

            // returns the new vector
            return (pnt1After - pnt0After);
        }

        public static XYZ evaluate(this Plane plane, UV uv)
        {
            XYZ retPnt = uv.U * plane.XVec + uv.V * plane.YVec;
            retPnt = retPnt + plane.Origin;

            return retPnt;
        }

        /// <summary>
        /// Returns the angle from vec1 to vec2 in [0, 2pi), counter-clockwise about norm. With null
        /// norm the sine is never negative, so the result stays in [0, pi].
        /// </summary>
        public static double VecAngle(XYZ vec1, XYZ vec2, XYZ norm)
        {
            double dotprod = vec1.DotProduct(vec2);

            if (norm != null)
            {
                // calculating angle between two vectors projecting the vectors into the plane
                double vec1NormLen = vec1.DotProduct(norm);
                double vec2NormLen = vec2.DotProduct(norm);

                // This removes the normal part from the dot product only; it assumes norm is a
                // unit vector.
                dotprod -= vec1NormLen * vec2NormLen;
            }

            XYZ crossprod = vec1.CrossProduct(vec2);
            double sinus = norm != null ? crossprod.DotProduct(norm) : crossprod.GetLength();

            double angle = Math.Atan2(sinus, dotprod);
            if (angle < 0.0)
                angle += 2.0 * Math.PI;

            return angle;
        }

        public static XYZ CurvesCenter(this IList<Curve> curves)
        {
            // An empty list gives the origin.
            if (curves.Count <= 0)
                return XYZ.Zero;

            // This is the average of all curve endpoints, not a length-weighted centroid; shared
            // endpoints are counted twice.
            XYZ cen = curves[0].GetEndPoint(0) + curves[0].GetEndPoint(1);

            for (int i = 1; i < curves.Count; i++)
            {
                cen += curves[i].GetEndPoint(0);
                cen += curves[i].GetEndPoint(1);
            }

            return cen / (curves.Count * 2.0);
        }

        /* Get the outline computed visibly in the given view for a curve loop. */
        public static Outline GetCurvesOutline(this IList<Curve> curves, View view)
        {
            IList<GeometryObject> nodes = new List<GeometryObject>();
            foreach (Curve curve in curves)
                nodes.Add(curve);
            Outline newOutline = nodes.GetNodesOutline(view);

            return newOutline;
        }

        public static Outline GetNodesOutline(this IEnumerable<GeometryObject> nodes, View view)
        {
            Outline retOutline = null;

            foreach (GeometryObject node in nodes)
            {
                // The first outline is taken as given and then expanded in place. If it is null,
                // later outlines are computed but never added.
                if (retOutline == null)
                    retOutline = BendingDetailInternals.ComputeOutlineInView(node, view);
                else
                {
                    Outline otherOutline = BendingDetailInternals.ComputeOutlineInView(node, view);
                    if ((otherOutline != null) && (!otherOutline.IsEmpty))
                    {
                        retOutline.AddPoint(otherOutline.MinimumPoint);
                        retOutline.AddPoint(otherOutline.MaximumPoint);
                    }
                }
            }

            return retOutline;
        }

        public static Line CreateSafeBoundLine(XYZ pntStart, XYZ pntEnd)
        {
            // Returns null for segments no longer than tooShortCurve, so callers do not hit
            // Line.CreateBound's short-curve failure.
            if ((pntStart - pntEnd).GetLength().isLessOrAlmostEqualThan(tooShortCurve))
                return null;

            return Line.CreateBound(pntStart, pntEnd);
        }

        public static XYZ ProjectPoint(this Plane plane, XYZ pntToProject)
        {
            UV retUV;
            double retDistToPlane;
            // get the point projection on the plane
            plane.Project(pntToProject, out retUV, out retDistToPlane);

            return plane.evaluate(retUV);
        }

        // vecDecompose - decompose a vector ortogonally to one in two components:
        // one component is in the direction of another vector and the other is orthogonal to another (lies in the plane formed by these two vectors);
        // the orthogonal component is returned
        public static XYZ vecDecompose(XYZ vec, XYZ another)
        {
            XYZ projOnAnother = new XYZ();

            double mainLength = another.DotProduct(another);
            // If another is nearly zero, the zero vector is returned instead of vec.
            if (mainLength > DOUBLE_EPS)
                projOnAnother = vec.DotProduct(another) / mainLength * another;
            else
                return new XYZ();

            return vec - projOnAnother;
        }

        /**
         * Intersect a plane with a line.
         */
        public static XYZ IntersectWithLine(this Plane plane, Line line)
        {
            XYZ normal = plane.Normal;
            double dotprod = normal.DotProduct(line.Direction);
            // Returns null for a line parallel to the plane, including a line lying in it.
            if (dotprod.AlmostEqual(0.0))
                return null; // can give at maximum the line itself

            XYZ vec = plane.Origin - line.Origin;
            double pdot = normal.DotProduct(vec);
            // This assumes line.Direction is unit length, so param is a distance along the line;
            // evaluation is unnormalized.
            double param = pdot / dotprod;

            return line.Evaluate(param, false);
        }
    }
}

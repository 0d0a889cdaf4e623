using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
namespace FreeFormRebar

{
    /// <summary>
    /// Static geometry helpers used to place bent bars on free-form faces; most methods return null
    /// or false instead of throwing when the input cannot be resolved.
    /// </summary>
    public static class GeomUtils
    {
        /// <summary>
        /// Collects solids from the element and one level of nested instances; solids with no faces
        /// or no edges are dropped, and an element with no matching geometry yields an empty list.
        /// </summary>
        public static List<Solid> GetElementSolids(Element elem) 
        {
            var solids = new List<Solid>();
            var gElem = elem.get_Geometry(new Options());

            foreach (GeometryObject o in gElem)
            {
                //check if geom is solid
                if (o is Solid solid && solid.Faces.Size > 0 && solid.Edges.Size > 0)
                    solids.Add(solid);

                //check if geom is geom instance
                if (o is GeometryInstance instance)
                {
                    // Instance geometry is already placed in model coordinates; symbol geometry is
                    // used only when that is null and stays in the symbol's own coordinates.
                    var instanceGeom = instance.GetInstanceGeometry();
                    if (instanceGeom is null)
                        instanceGeom = instance.GetSymbolGeometry();
                    if (instanceGeom is not null)
                    {
                        foreach (GeometryObject of in instanceGeom)
                        {
                            //check if geom is solid
                            if (of is Solid asolid && asolid.Faces.Size > 0 && asolid.Edges.Size > 0)
                                solids.Add(asolid);
                        }
                    }
                }
            }
            return solids;
        }

        public static bool IsOnCurve(this XYZ point, Curve curve)
        {
            // Overload for callers that need only the yes or no answer; the parameter is
            // discarded.
            return IsOnCurve(point, curve, out var param);
        }

        /// <summary>
        /// True only when the projected point coincides with the input point; param stays 0.0 on
        /// false, so it cannot tell a miss from a hit at the start.
        /// </summary>
        public static bool IsOnCurve(this XYZ point, Curve curve, out double param, bool normalized = true)
        {
            param = 0.0;

            var result = curve.Project(point);
            if (result is null || !result.XYZPoint.IsAlmostEqualTo(point))
                return false;

            // Normalized by default, so a point at the curve's start gives 0 and one at its end
            // gives 1.
            param = normalized ?
                curve.ComputeNormalizedParameter(result.Parameter) : result.Parameter;
            return true;
        }

        public static bool IsPointOnCurve(this XYZ point, Curve curve)
        {
            // A null projection leaves dist null, and the result then depends on how IsZero treats
            // a null value.
            var dist = curve.Project(point)?.Distance;
            return dist.IsZero();
        }
        /// <summary>
        /// Project point on line
        /// </summary>
        /// <param name="point">The projected point.</param>
        /// <param name="lineOrigin">Point on line defining origin of the line.</param>
        /// <param name="lineDir">Line direction.</param>
        /// <returns>Projected point on input line</returns>
        public static XYZ projectOnLine(this XYZ point, XYZ lineOrigin, XYZ lineDir)
        {
            if (lineOrigin is null || lineDir is null)
                return null;

            // Squared length of the direction, which lets an unnormalized direction be used; for
            // origin (0,0,0), direction (2,0,0) and point (3,5,0), param is 6/4 = 1.5 and the
            // result is (3,0,0).
            var denom = lineDir.DotProduct(lineDir);

            //if line dir is zero return line point
            if (denom.IsZero())
                return lineOrigin;
            var dir = point - lineOrigin;

            var param = dir.DotProduct(lineDir) / denom;

            return lineOrigin + param * lineDir;
        }

        /// <summary>
        /// Returns true if current point is smaller by x then the other point, else false
        /// </summary>
        /// <param name="point"> the first point</param>
        /// <param name="OtherPoint"> the second point</param>
        /// <returns></returns>
        public static bool isSmallerThen(this XYZ point, XYZ OtherPoint)
        {
            // Lexicographic order on X, then Y, then Z; a later axis is compared only when the
            // earlier ones are equal within tolerance, and equal points return false.
            if (point.X < OtherPoint.X)
            {
                return true;
            }
            else if (DoubleUtils.AreEqual(point.X,OtherPoint.X))
            {
                if (point.Y < OtherPoint.Y)
                {
                    return true;
                }
                else if (DoubleUtils.AreEqual(point.Y,OtherPoint.Y))
                {
                    if (point.Z < OtherPoint.Z)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool isSmallerOrEqualThen(this XYZ point, XYZ OtherPoint)
        {
            // This is not the strict order above with ties added: each axis is checked on its own,
            // so (0,5,0) against (1,0,0) returns false although the first point is smaller by X.
            if (point.X > OtherPoint.X && !DoubleUtils.AreEqual(point.X, OtherPoint.X))
            {
                return false;
            }
            if (point.Y > OtherPoint.Y && !DoubleUtils.AreEqual(point.Y, OtherPoint.Y))
            {
                return false;
            }
            if (point.Z > OtherPoint.Z && !DoubleUtils.AreEqual(point.Z, OtherPoint.Z))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Check if the value is a negative number, if true the function brings a negative vector of the inputted value
        /// </summary>
        /// <param name="direction"> The XYZ to be negated</param>
        /// <param name="value"> The numeric value to check</param>
        /// <returns></returns>
        public static XYZ switchDirIfNegativeValue(this XYZ direction, double value)
        {
            // Zero counts as non-negative and keeps the direction.
            return ((value >= 0) ? direction : direction.Negate());
        }
        /// <summary>
        /// Return the actual intersection point between lines.
        /// As with line distance, there may be chances that the lines do not intersect.
        /// An example of this may be two parallel lines.
        /// In such cases, the function returns the lines' closest points.
        /// </summary>
        /// <param name="firstLinePoint">Point on first line</param>
        /// <param name="firstLineDir">First line direction</param>
        /// <param name="secondLinePoint">Point on second line</param>
        /// <param name="secondLineDir">Second line direction</param>
        /// <returns></returns>
        public static XYZ getIntersectionPoint(XYZ firstLinePoint, XYZ firstLineDir,
            XYZ secondLinePoint, XYZ secondLineDir)
        {                                         
            // Both directions are normalized, so paramK and paramL are distances along each line,
            // not multiples of the input vectors.
            XYZ normDirectionFirstLine = firstLineDir.Normalize();
            XYZ normDirectionSecondLine = secondLineDir.Normalize();
            // The connection line between the two lines
            XYZ line2FirstPoint = secondLinePoint - firstLinePoint;
            // Normal of the two lines
            XYZ normalOfTwoLines  = normDirectionFirstLine.CrossProduct(normDirectionSecondLine);


            // For unit directions this is the sine of the angle between the lines, so a value near
            // zero means they are parallel.
            double MLength = normalOfTwoLines.GetLength();
            double lineDistance = firstLinePoint.DistanceTo(secondLinePoint);
            // When the two lines are parallel and on different position 
            if (DoubleUtils.IsZero(MLength, DoubleUtils.GetDistToFaceTolerance()))
            {
                // This means, the lines are overlapping
                if (firstLinePoint.IsAlmostEqualTo(secondLinePoint, DoubleUtils.GetDistToFaceTolerance()))
                    return (firstLinePoint + secondLinePoint) / 2.0;
                // When lines are parallel, return null
                else
                    return null;
            }

            // Normal of the normal vector and the line2Direction
            //The length of the normal vector should be 1.0
            XYZ mod = normalOfTwoLines.Normalize();
            // The length of the projection onto the normal of the line1
            double paramK = line2FirstPoint.TripleProduct(normDirectionSecondLine, mod) / MLength;
            // Each line gets its own closest point; averaging them gives the midpoint of the
            // shortest segment between skew lines, or the exact crossing when the lines meet.
            double paramL = line2FirstPoint.TripleProduct(normDirectionFirstLine, mod) / MLength;
            return 0.5 * (firstLinePoint + paramK * normDirectionFirstLine) +
                0.5 * (secondLinePoint + paramL * normDirectionSecondLine);
        }
        /// <summary>
        /// This function is responsible for calculating the transformation matrix in the middle of reinforcement
        /// </summary>
        /// <param name="currentFace">Currect FF to get the data of</param>
        /// <param name="pointTrf">point before transfomrmation</param>
        /// <param name="tangentTrf"> Tangent of the point before tarnsformation</param>
        /// <param name="normalTrf">Normal of the point before tarnsformation</param>
        /// <param name="binormalTrf">Binormal of the point before tarnsformation</param>
        /// <returns> The transformed point</returns>
        public static XYZ getDataForFaceExtension(FreeFormFace currentFace,
            XYZ pointTrf, // Point on arc before transformation
            out XYZ tangentTrf,// Tangent of pointBeforeTrf
            out XYZ  normalTrf,// Normal of pointBeforeTrf
            out XYZ binormalTrf) // Binormal of pointBeforeTrf
        {
            //Point after global transformation of FreeForm object from model to global coordinates
            XYZ pointAfterTrf = null; 
            // Every out vector is null on each early return, so callers must check the returned
            // point before using them.
            normalTrf = tangentTrf = binormalTrf = null;
            if (currentFace is null || !currentFace.HasValidFace())
                return null;
            // Get all edges of the face of the current FF (FF is created over paramteric Proxyface in Revit)
            var edgesCurveList = currentFace.GetEdgesAsCurveLoops();
            // If failure , return
            if (edgesCurveList is null || edgesCurveList.Count <= 0)
                return null;

            // Finds the edge nearest to the point across all loops; with >= a later edge at the
            // same distance replaces an earlier one.
            double minDist = double.MaxValue;// Initialize smallest distance with the highest possible value to be overwritten later
            Curve intersectionCurve = null; // The curve (probably, line) on which the point (pointTrf) is projected on
            IntersectionResult result = null; // The result of the projection
            //Iterate over all edges (curves) that the FreeFrom edge is constructed from
            foreach (var currCurveLoop in edgesCurveList)
            {
                var it = currCurveLoop.GetCurveLoopIterator();
                while (it.MoveNext())
                {
                    var loc_currCurve = it.Current;
                    // Project pointTrf on current edge of the FF face
                    IntersectionResult currResult = currentFace.ProjectPointOnEdge(loc_currCurve, pointTrf, null);
                    if (currResult is not null && minDist >= currResult.Distance)
                    {
                        intersectionCurve = loc_currCurve;
                        result = currResult;
                        minDist = currResult.Distance;
                    }
                }
            }
            // If no projection is not on any of the face's edges
            if (intersectionCurve is null || result is null)
                return null;

            //Project point by normal transform and check if there's a POSSIBLE intersection with face
            currentFace.ProjectPointOnFace(result.XYZPoint, out var shiftByNRes, Transform.Identity);

            if (shiftByNRes is null)
                return null;
            // The normal is taken at the face point under the nearest edge point, not at pointTrf
            // itself.
            var normalIntersectionPoint = currentFace.ComputeNormal(shiftByNRes.UVPoint, null);

            // BasisX is the first derivative, so its direction is the edge tangent at the
            // projected parameter.
            var derivTrans = intersectionCurve.ComputeDerivatives(intersectionCurve.ComputeNormalizedParameter(result.Parameter), true);
            if (normalIntersectionPoint is null || derivTrans is null)
                return null;
            // Update tranformation vectors for the triplet
            tangentTrf = currentFace.Transform.OfVector(derivTrans.BasisX.Normalize());
            // The normal is used as returned, without the face transform or normalizing that the
            // tangent gets; the binormal is normalized because tangent and normal need not be
            // perpendicular.
            normalTrf = normalIntersectionPoint;
            binormalTrf = normalTrf.CrossProduct(tangentTrf).Normalize();

            // Return projected point
            pointAfterTrf = currentFace.Transform.OfPoint(result.XYZPoint);
            return pointAfterTrf;
        }
    }
}

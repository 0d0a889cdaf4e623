using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace FreeFormRebar {
    public static class SolidIntersections {
        /// <summary>
        /// Shared static cache; InitSolidIntersectionCache must run before any lookup or add,
        /// otherwise the list is null.
        /// </summary>
        static private IList<IntersectionCache> solidIntersectionsCache;

        /// <summary>
        /// Calculate intersection of two input faces.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="intersectionInfo">information obtained from user, how the faces should be intersected</param>
        /// <returns></returns>
        public static IList<Curve> GetIntersectionFrom(this Document doc, IntersectionInfo intersectionInfo) {
            // This function never should be started with undefined input faces
            if (intersectionInfo.FirstFace == null || intersectionInfo.SecondFace == null) {
                return null;
            }

            IList<Curve> commonCurves = new List<Curve>();
            var firstId = intersectionInfo.FirstFace.Reference != null ? intersectionInfo.FirstFace.Reference.ElementId : ElementId.InvalidElementId;
            var secondId = intersectionInfo.SecondFace.Reference != null ? intersectionInfo.SecondFace.Reference.ElementId : ElementId.InvalidElementId;
            // There are cases when neighbor faces of same solid cannot be intersected with Solid.Intersection() because
            // the fundamental components of the faces are the same. This is the main reason for introducing this if here.
            if (firstId != ElementId.InvalidElementId && secondId != ElementId.InvalidElementId && firstId == secondId) {
                bool undefinedFaces = false;

                commonCurves = ExecuteIntersectionFromEdges(intersectionInfo, out undefinedFaces);
                if (commonCurves.Count > 0) {
                    return commonCurves;
                }

                // When both faces come from the same solid and have curves but no shared edge, an
                // empty list is returned and the boolean is skipped.
                if (intersectionInfo.FirstFace.GetSolidIndex(doc) == intersectionInfo.SecondFace.GetSolidIndex(doc) && !undefinedFaces) {
                    // This case is the same as checking in the upper function if they have same edge.
                    return commonCurves;
                }
            }

            Solid intersectionSolid = null;
            // The cache is only consulted and filled when both faces have element ids; a null
            // intersection result is cached too.
            if (!GetIntersectionSolidCache(firstId, secondId, intersectionInfo.FirstFace.GetSolidIndex(doc), intersectionInfo.SecondFace.GetSolidIndex(doc), out intersectionSolid)) {
                intersectionSolid = doc.GetSolidIntersection(intersectionInfo);
                if (firstId != ElementId.InvalidElementId && secondId != ElementId.InvalidElementId) {
                    var intersect = new IntersectionCache();
                    intersect.SolidIdx1 = intersectionInfo.FirstFace.GetSolidIndex(doc);
                    intersect.SolidIdx2 = intersectionInfo.SecondFace.GetSolidIndex(doc);
                    intersect.Id1 = intersectionInfo.FirstFace.Reference.ElementId;
                    intersect.Id2 = intersectionInfo.SecondFace.Reference.ElementId;
                    intersect.IntersectionSolid = intersectionSolid;
                    solidIntersectionsCache.Add(intersect);
                }
            }

            if (intersectionSolid == null) {
                return null;
            }

            // A solid with no faces or no edges means the elements touch without overlapping
            // volume, so the face curves are compared directly.
            if (intersectionSolid.Faces.Size == 0 || intersectionSolid.Edges.Size == 0) {
                commonCurves = ExecuteIntersectionWithoutVolume(intersectionInfo);
            } else {
                commonCurves = ExecuteIntersectionWithVolume(intersectionInfo, intersectionSolid);
            }


            return commonCurves;
        }

        private static Solid GetSolidIntersection(this Document doc, IntersectionInfo intersection) {
            Solid solidFirst = intersection.FirstFace.GetSolid(doc);
            Solid solidSecond = intersection.SecondFace.GetSolid(doc);

            return BooleanOperationsUtils.ExecuteBooleanOperation(solidFirst, solidSecond, BooleanOperationsType.Intersect);
        }

        /// <summary>
        /// This function also calculates if the faces are undefined.
        /// </summary>
        /// <param name="inputFaces"></param>
        /// <param name="undefinedFaces"></param>
        /// <returns></returns>
        public static IList<Curve> ExecuteIntersectionFromEdges(this IntersectionInfo inputFaces, out bool undefinedFaces) {
            undefinedFaces = false;
            var commonCurves = new List<Curve>();
            var firstCurves = inputFaces.FirstFace.GetAllCurvesFromFreeFormFace();
            var secondCurves = inputFaces.SecondFace.GetAllCurvesFromFreeFormFace();

            // Check is the generated faces are undefined.
            if (firstCurves.Count == 0 || secondCurves.Count == 0) {
                undefinedFaces = true;
                return commonCurves;
            }

            foreach (var firstCurve in firstCurves) {
                // Each curve is sampled at extra points, so a shared curve must have every sample
                // on the other curve, not just its ends.
                var endPoints = firstCurve.getExtraPointsOnCurve(1);
                foreach (var secondCurve in secondCurves) {
                    bool found = false;
                    foreach (var point in endPoints) {
                        found = point.IsPointOnCurve(secondCurve);
                        // Stops at the first point off the curve; found is true only if every
                        // sample matched, and stays false when the sample list is empty.
                        if (!found) {
                            break;
                        }
                    }

                    // A first-face curve is added once for each second-face curve it matches, so
                    // duplicates are possible.
                    if (found) {
                        commonCurves.Add(firstCurve);
                    }
                }
            }

            // return only the edges that are common for the both faces.
            return commonCurves;
        }

        /// <summary>
        /// Returns the edges of the intersection solid that lie on both input faces.
        /// </summary>
        /// <param name="inputFaces"></param>
        /// <param name="intersectionSolid"></param>
        /// <returns></returns>
        private static IList<Curve> ExecuteIntersectionWithVolume(this IntersectionInfo inputFaces, Solid intersectionSolid) {
            var result = new List<Curve>();
            var edges = new List<Curve>();

            foreach (Edge edge in intersectionSolid.Edges) {
                if (edge == null) {
                    continue;
                }

                Curve curve = edge.AsCurve();
                if (curve == null) {
                    continue;
                }

                edges.Add(curve);
            }

            foreach (var edge in edges) {
                var endPoints = edge.getExtraPointsOnCurve(1);

                bool firstInFirst = false;
                foreach (var p in endPoints) {
                    bool isStartPointFromEdgeOnFirstFace = inputFaces.FirstFace.isPointOnFace(p);
                    bool isStartPointFromEdgeOnSecondFace = isStartPointFromEdgeOnFirstFace && inputFaces.SecondFace.isPointOnFace(p);
                    bool foundResult = isStartPointFromEdgeOnFirstFace && isStartPointFromEdgeOnSecondFace;
                    firstInFirst = foundResult;
                    if (!foundResult) {
                        break;
                    }
                }

                if (firstInFirst) {
                    result.Add(edge);
                }
            }

            return result;
        }

        private static IList<Curve> ExecuteIntersectionWithoutVolume(this IntersectionInfo inputFaces) {
            var commonCurves = new List<Curve>();
            var firstCurves = inputFaces.FirstFace.GetAllCurvesFromFreeFormFace();
            var secondCurves = inputFaces.SecondFace.GetAllCurvesFromFreeFormFace();

            foreach (var firstCurve in firstCurves) {
                foreach (var secondCurve in secondCurves) {
                    IntersectionResultArray intersectResults = null;
                    // Superset from secondCurve.Intersect means the curves overlap along a
                    // segment, not at single points.
                    SetComparisonResult intersection = secondCurve.Intersect(firstCurve, out intersectResults);
                    if (intersection == SetComparisonResult.Superset) {
                        var common = GetCommonPart(firstCurve, secondCurve);
                        if (!CurveUtils.IsCurveInList(commonCurves, common)) {
                            commonCurves.Add(common);
                        }
                    }
                }
            }

            // Fallbacks apply only when no overlap was found: first-face edges lying on the second
            // face, then the reverse.
            if (commonCurves.Count == 0) {
                foreach (var c in firstCurves) {
                    // Draw an edge if the both end points of that edge are on the second face.
                    if (inputFaces.SecondFace.isPointOnFace(c.GetEndPoint(0)) && inputFaces.SecondFace.isPointOnFace(c.GetEndPoint(1))) {
                        commonCurves.Add(c);
                    }
                }

                if (commonCurves.Count == 0) {
                    foreach (var c in secondCurves) {
                        // Draw an edge if the both end points of that edge are on the first face.
                        if (inputFaces.FirstFace.isPointOnFace(c.GetEndPoint(0)) && inputFaces.FirstFace.isPointOnFace(c.GetEndPoint(1))) {
                            commonCurves.Add(c);
                        }
                    }
                }
            }

            if (commonCurves.Count > 0) {
                return commonCurves;
            } else {
                return new List<Curve>();
            }
        }

        /// <summary>
        /// Returns whichever curve lies fully on the other; otherwise a line between the matched
        /// end points, which assumes at least one match and two distinct points.
        /// </summary>
        private static Curve GetCommonPart(Curve firstCurve, Curve secondCurve) {
            var firstEndPoints = CurveUtils.getCurveEnds(firstCurve);
            var secondEndPoints = CurveUtils.getCurveEnds(secondCurve);
            List<XYZ> correctEndPoints = new List<XYZ>();
            // Check if the end points of the first curve are also on the second curve. Then return the first curve.
            int numMatches = 0;
            foreach (XYZ p in firstEndPoints) {
                if (p.IsPointOnCurve(secondCurve)) {
                    correctEndPoints.Add(p);
                    numMatches++;
                }
            }

            // Both ends of the first curve lie on the second curve, so the first curve is the
            // whole overlap.
            if (numMatches == 2) {
                return firstCurve;
            }

            // Check if the end points of the second curve are also on the first curve. Then return the second curve.
            numMatches = 0;
            foreach (XYZ p in secondEndPoints) {
                if (p.IsPointOnCurve(firstCurve)) {
                    correctEndPoints.Add(p);
                    numMatches++;
                }
            }

            if (numMatches == 2) {
                return secondCurve;
            }

            // The commont part is just part of the curves, so it cannot return the entire curve.
            // This is a really unlikely case.
            return Line.CreateBound(correctEndPoints.First(), correctEndPoints.Last());
        }

        public static void InitSolidIntersectionCache() {
            solidIntersectionsCache = new List<IntersectionCache>();
        }

        /// <summary>
        /// Looks up the pair in either order, e.g. (A,0,B,1) matches a stored (B,1,A,0); the scan
        /// is linear in the cache size.
        /// </summary>
        public static bool GetIntersectionSolidCache(ElementId id1, ElementId id2, int solidIdx1, int solidIdx2, out Solid intersectionSolid) {
            intersectionSolid = null;
            // If there is no valid reference for the both face first time will exit quickly.
            if (id1 == ElementId.InvalidElementId || id2 == ElementId.InvalidElementId) {
                return false;
            }

            foreach (var intersectionCache in solidIntersectionsCache) {
                if ((intersectionCache.Id1 == id1 && intersectionCache.Id2 == id2 && intersectionCache.SolidIdx1 == solidIdx1 && intersectionCache.SolidIdx2 == solidIdx2) ||
                    (intersectionCache.Id2 == id1 && intersectionCache.Id1 == id2 && intersectionCache.SolidIdx2 == solidIdx1 && intersectionCache.SolidIdx1 == solidIdx2)) {
                    intersectionSolid = intersectionCache.IntersectionSolid;
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// The Intersection Cache object holds the result from the Solid.Intersection() function
    /// and keep the child id's of the FreeFormElems it was calculated from.
    /// This will help to avoid double calculations of the same Solid Intersection.
    /// </summary>
    public class IntersectionCache {
        public Solid IntersectionSolid { get; set; }
        public ElementId Id1 { get; set; }
        public ElementId Id2 { get; set; }
        public int SolidIdx1 { get; set; }
        public int SolidIdx2 { get; set; }
    }
}

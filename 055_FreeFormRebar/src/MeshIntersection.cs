/*
 * Finds where two triangulated faces cross and returns the crossing as curves. Both faces are
 * triangulated and transformed into static meshes that the other methods read, so
 * CalculateIntersection must set them before BuildOctree or GetCurves runs, and one calculation
 * must finish before another starts. A recursive split over triangle indices keeps only pairs of
 * triangles that share a cell. GetCurves expands the leaves into a set of index pairs, intersects
 * each pair's planes to get a line, clips that line to each triangle and keeps the overlap.
 * CurveCalculations.ConnectCurves then joins the resulting segments.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FreeFormRebar
{
    public static class MeshIntersection
    {
        /// <summary>
        /// Triangles of the first face, in the coordinates given by its transform. Set per call by
        /// CalculateIntersection and read by index in every later step.
        /// </summary>
        private static Mesh mesh1;
        /// <summary>
        /// Triangles of the second face, set and read the same way as mesh1.
        /// </summary>
        private static Mesh mesh2;
        /// <summary>
        /// Candidate (first-mesh triangle, second-mesh triangle) index pairs gathered from the
        /// leaves. KeyValuePair is a struct compared by value, so a pair found in several leaves is
        /// kept once.
        /// </summary>
        private static HashSet<KeyValuePair<int, int>> triangleIntersections;
        /// <summary>
        /// Recursion cap for BuildOctree. Straddling triangles are copied into both halves, so a
        /// split need not shrink the lists, and depth alone has to stop it.
        /// </summary>
        const int MaxDepth = 18;

        /// <summary>
        /// Returns null if either face yields no mesh. Otherwise it passes every triangle index of
        /// both meshes to BuildOctree with Axis.Z as the parent axis, which makes the first split
        /// along X.
        /// </summary>
        public static List<Curve> CalculateIntersection(IntersectionInfo InputFaces)
        {
            mesh1 = InputFaces.FirstFace.Triangulate();
            if (mesh1 == null)
            {
                return null;
            }
            // Transforming after triangulation puts both meshes in one coordinate system, so the
            // plane and line tests compare like with like.
            mesh1 = mesh1.get_Transformed(InputFaces.FirstFace.Transform);
            mesh2 = InputFaces.SecondFace.Triangulate();
            if (mesh2 == null)
            {
                return null;
            }
            mesh2 = mesh2.get_Transformed(InputFaces.SecondFace.Transform);
            Octree octree = BuildOctree(Enumerable.Range(0, mesh1.NumTriangles).ToList(), Enumerable.Range(0, mesh2.NumTriangles).ToList(), 0, Axis.Z);
            // GetCurves may return null when no pair yields a segment, and that value goes to
            // ConnectCurves as is.
            List<FreeFormCurve> list = GetCurves(octree);
            return CurveCalculations.ConnectCurves(list);
        }

        /// <summary>
        /// Recursively splits the two index lists at a mean coordinate on one axis. It creates a
        /// child only for a side where both meshes still have triangles, so regions holding only
        /// one mesh are dropped early.
        /// </summary>
        private static Octree BuildOctree(List<int> m1Triangles, List<int> m2Triangles, int currentDepth, Axis parentSplitAxis)
        {
            Octree octree = new Octree();
            // Stops when depth reaches 18 or both lists have fewer than 10 triangles, and the leaf
            // keeps its lists for LoadIndices. Getting past this test needs at least 10 triangles
            // in one list, so the mean below never divides by zero.
            if (currentDepth >= MaxDepth || (m1Triangles.Count < 10 && m2Triangles.Count < 10))
            {
                octree.M1Indices = m1Triangles;
                octree.M2Indices = m2Triangles;
                octree.Children = null;
                return octree;
            }
            // The pivot is the mean of vertex 0 of every triangle on the axis after
            // parentSplitAxis (Z→X, X→Y, Y→Z). For example, first vertices at X = 0, 2 and 7 give
            // a pivot of 3.
            double sum = 0;
            foreach (int triangle in m1Triangles)
            {
                try
                {
                    switch (parentSplitAxis)
                    {
                        case Axis.Z:
                            sum += mesh1.get_Triangle(triangle).get_Vertex(0).X;
                            break;
                        case Axis.X:
                            sum += mesh1.get_Triangle(triangle).get_Vertex(0).Y;
                            break;
                        case Axis.Y:
                            sum += mesh1.get_Triangle(triangle).get_Vertex(0).Z;
                            break;
                    }
                }
                catch(Exception ex)
                {
                    throw;
                }
            }
            foreach (int triangle in m2Triangles)
            {
                try { 
                    switch (parentSplitAxis)
                    {
                        case Axis.Z:
                            sum += mesh2.get_Triangle(triangle).get_Vertex(0).X;
                            break;
                        case Axis.X:
                            sum += mesh2.get_Triangle(triangle).get_Vertex(0).Y;
                            break;
                        case Axis.Y:
                            sum += mesh2.get_Triangle(triangle).get_Vertex(0).Z;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            sum /= m1Triangles.Count + m2Triangles.Count;
            List<int> belowM1Triangles = new List<int>();
            List<int> aboveM1Triangles = new List<int>();
            List<int> belowM2Triangles = new List<int>();
            List<int> aboveM2Triangles = new List<int>();
            // A triangle goes to one side only when all three vertices lie strictly beyond the
            // pivot. One that spans the pivot or touches it exactly goes into both lists, so no
            // crossing pair is lost at a boundary.
            foreach (int triangle in m1Triangles)
            {
                MeshTriangle meshTriangle = mesh1.get_Triangle(triangle);
                XYZ p = meshTriangle.get_Vertex(0);
                XYZ q = meshTriangle.get_Vertex(1);
                XYZ r = meshTriangle.get_Vertex(2);

                switch (parentSplitAxis)
                {
                    case Axis.Z:
                        if (p.X > sum && q.X > sum && r.X > sum)
                        {
                            aboveM1Triangles.Add(triangle);
                        }
                        else if (p.X < sum && q.X < sum && r.X < sum)
                        {
                            belowM1Triangles.Add(triangle);
                        }
                        else
                        {
                            aboveM1Triangles.Add(triangle);
                            belowM1Triangles.Add(triangle);
                        }
                        break;
                    case Axis.X:
                        if (p.Y > sum && q.Y > sum && r.Y > sum)
                        {
                            aboveM1Triangles.Add(triangle);
                        }
                        else if (p.Y < sum && q.Y < sum && r.Y < sum)
                        {
                            belowM1Triangles.Add(triangle);
                        }
                        else
                        {
                            aboveM1Triangles.Add(triangle);
                            belowM1Triangles.Add(triangle);
                        }
                        break;
                    case Axis.Y:
                        if (p.Z > sum && q.Z > sum && r.Z > sum)
                        {
                            aboveM1Triangles.Add(triangle);
                        }
                        else if (p.Z < sum && q.Z < sum && r.Z < sum)
                        {
                            belowM1Triangles.Add(triangle);
                        }
                        else
                        {
                            aboveM1Triangles.Add(triangle);
                            belowM1Triangles.Add(triangle);
                        }
                        break;
                }
            }
            // The second mesh is sorted against the same pivot, so both meshes are cut by one
            // shared plane.
            foreach (int triangle in m2Triangles)
            {
                MeshTriangle meshTriangle = mesh2.get_Triangle(triangle);
                XYZ p = meshTriangle.get_Vertex(0);
                XYZ q = meshTriangle.get_Vertex(1);
                XYZ r = meshTriangle.get_Vertex(2);
                switch(parentSplitAxis)
                {
                    case Axis.Z:
                        if (p.X > sum && q.X > sum && r.X > sum)
                        {
                            aboveM2Triangles.Add(triangle);
                        }
                        else if (p.X < sum && q.X < sum && r.X < sum)
                        {
                            belowM2Triangles.Add(triangle);
                        }
                        else
                        {
                            aboveM2Triangles.Add(triangle);
                            belowM2Triangles.Add(triangle);
                        }
                        break;
                    case Axis.X:
                        if (p.Y > sum && q.Y > sum && r.Y > sum)
                        {
                            aboveM2Triangles.Add(triangle);
                        }
                        else if (p.Y < sum && q.Y < sum && r.Y < sum)
                        {
                            belowM2Triangles.Add(triangle);
                        }
                        else
                        {
                            aboveM2Triangles.Add(triangle);
                            belowM2Triangles.Add(triangle);
                        }
                        break;
                    case Axis.Y:
                        if (p.Z > sum && q.Z > sum && r.Z > sum)
                        {
                            aboveM2Triangles.Add(triangle);
                        }
                        else if (p.Z < sum && q.Z < sum && r.Z < sum)
                        {
                            belowM2Triangles.Add(triangle);
                        }
                        else
                        {
                            aboveM2Triangles.Add(triangle);
                            belowM2Triangles.Add(triangle);
                        }
                        break;
                }
            }
            // Rotates the axis X→Y→Z→X for the children, matching the axis this node split on, so
            // successive levels cut along all three directions in turn.
            Axis childrenSplitAxis = Axis.X;
            if (parentSplitAxis == Axis.X)
            {
                childrenSplitAxis = Axis.Y;
            }
            if (parentSplitAxis == Axis.Y)
            {
                childrenSplitAxis = Axis.Z;
            }
            // A side is kept only if both meshes have triangles there, because a side holding
            // triangles from one mesh cannot contain a crossing pair.
            if (belowM1Triangles.Count > 0 && belowM2Triangles.Count > 0)
            {
                octree.Children.Add(BuildOctree(belowM1Triangles, belowM2Triangles, currentDepth + 1, childrenSplitAxis));
            }
            if (aboveM1Triangles.Count > 0 && aboveM2Triangles.Count > 0)
            {
                octree.Children.Add(BuildOctree(aboveM1Triangles, aboveM2Triangles, currentDepth + 1, childrenSplitAxis));
            }
            return octree;
        }

        /// <summary>
        /// Walks down to the leaves (nodes with null or empty Children) and adds every pairing of a
        /// leaf's first-mesh and second-mesh indices. For example, a leaf with [4, 5] and [9] adds
        /// (4, 9) and (5, 9).
        /// </summary>
        private static void LoadIndices(Octree octree)
        {
            if (octree.Children != null && octree.Children.Count > 0)
            {
                foreach (Octree child in octree.Children)
                {
                    LoadIndices(child);
                }
            }
            else
            {
                foreach (int m in octree.M1Indices)
                {
                    foreach (int n in octree.M2Indices)
                    {
                        triangleIntersections.Add(new KeyValuePair<int, int>(m, n));
                    }
                }
            }

        }

        /// <summary>
        /// Tests each candidate pair and collects the segment where the two triangles cross.
        /// Returns null instead of an empty list when nothing is found.
        /// </summary>
        private static List<FreeFormCurve> GetCurves(Octree octree)
        {
            // Reset here because LoadIndices only adds, and pairs from an earlier call would
            // otherwise be tested against the new meshes.
            triangleIntersections = new HashSet<KeyValuePair<int, int>>();

            LoadIndices(octree);

            List<FreeFormCurve> list = new List<FreeFormCurve>();

            foreach (KeyValuePair<int, int> triangleIntersection in triangleIntersections)
            {
                // Any exception raised for one pair skips only that pair, and the loop goes on
                // with the rest.
                try
                {
                    MeshTriangle meshTriangle = mesh1.get_Triangle(triangleIntersection.Key);
                    MeshTriangle triangle = mesh2.get_Triangle(triangleIntersection.Value);

                    // A pre-check from MeshTriangleUtils; pairs it rejects skip the plane work
                    // below.
                    if (!MeshTriangleUtils.CanIntersectTriangle(meshTriangle, triangle))
                    {
                        continue;
                    }

                    // Planes through each triangle's vertices. When they are not parallel, their
                    // intersection line is the only place the two triangles can meet.
                    Plane p = Plane.CreateByThreePoints(meshTriangle.get_Vertex(0), meshTriangle.get_Vertex(1), meshTriangle.get_Vertex(2));
                    Plane p2 = Plane.CreateByThreePoints(triangle.get_Vertex(0), triangle.get_Vertex(1), triangle.get_Vertex(2));

                    Line l = null;

                    IntersectionResult3D intersectionResult3D = Intersect2Planes(p, p2, out l);

                    // Only Disjoint (parallel, separate planes) is skipped; Coincide and Intersect
                    // both go on.
                    if (intersectionResult3D == IntersectionResult3D.Disjoint)
                    {
                        continue;
                    }

                    FreeFormCurve freeFormCurve = null;

                    freeFormCurve = IntersectLineWithTriangles(meshTriangle, triangle, l);

                    if (freeFormCurve != null)
                    {
                        list.Add(freeFormCurve);
                    }
                }
                catch
                {
                }
            }

            if (list.Count == 0)
            {
                return null;
            }

            return list;
        }

        /// <summary>
        /// Treats each plane as n·x + d = 0 with d = −n·origin, and takes the line direction as n1
        /// × n2.
        /// </summary>
        private static IntersectionResult3D Intersect2Planes(Plane p1, Plane p2, out Line L)
        {
            L = null;
            XYZ direction = p1.Normal.CrossProduct(p2.Normal);
            double dx = (direction.X > 0) ? direction.X : -direction.X;
            double dy = (direction.Y > 0) ? direction.Y : -direction.Y;
            double dz = (direction.Z > 0) ? direction.Z : -direction.Z;
            // A near-zero cross product (sum of absolute components under tolerance) means
            // parallel normals. The planes then count as coinciding only if p2's origin lies in
            // p1, tested exactly against 0.
            if (dx + dy + dz < DoubleUtils.GetTolerance())
            {
                XYZ vector = p2.Origin - p1.Origin;
                if (p1.Normal.DotProduct(vector) == 0.0)
                {
                    return IntersectionResult3D.Coincide;
                }

                return IntersectionResult3D.Disjoint;
            }
            // Picks the largest absolute direction component as index 1, 2 or 3 for X, Y or Z,
            // with ties going to the later axis. That coordinate of the origin is set to 0, and
            // dividing by the largest component keeps the divisor well away from zero.
            int index;
            if (dx > dy)
            {
                index = ((dx > dz) ? 1 : 3);
            }
            else
            {
                index = ((dy > dz) ? 2 : 3);
            }
            XYZ origin = XYZ.Zero;
            double d_1 = -p1.Normal.DotProduct(p1.Origin);
            double d_2 = -p2.Normal.DotProduct(p2.Origin);
            // Solves the two remaining plane equations by Cramer's rule. Example: p1 is z = 0 (n
            // (0,0,1), d 0) and p2 is x = 1 (n (1,0,0), d −1). The direction (0,1,0) gives index 2
            // and origin ((0·0 − (−1)·1)/1, 0, ((−1)·0 − 0·1)/1) = (1,0,0), which is the line x =
            // 1, z = 0.
            switch (index)
            {
                case 1:
                    origin = new XYZ(0.0, (d_2 * p1.Normal.Z - d_1 * p2.Normal.Z) / direction.X, (d_1 * p2.Normal.Y - d_2 * p1.Normal.Y) / direction.X);
                    break;
                case 2:
                    origin = new XYZ((d_1 * p2.Normal.Z - d_2 * p1.Normal.Z) / direction.Y, 0.0, (d_2 * p1.Normal.X - d_1 * p2.Normal.X) / direction.Y);
                    break;
                case 3:
                    origin = new XYZ((d_2 * p1.Normal.Y - d_1 * p2.Normal.Y) / direction.Z, (d_1 * p2.Normal.X - d_2 * p1.Normal.X) / direction.Z, 0.0);
                    break;
            }
            // The line is unbound, so the edge intersections below are not limited to any stretch
            // of it.
            L = Line.CreateUnbound(origin, direction);
            return IntersectionResult3D.Intersect;
        }

        /// <summary>
        /// Clips the plane-intersection line to each triangle, giving the part of the line inside
        /// it, then returns the overlap of the two parts. Returns null if either triangle yields no
        /// segment of nonzero length.
        /// </summary>
        private static FreeFormCurve IntersectLineWithTriangles(MeshTriangle triangle1, MeshTriangle triangle2, Line planeIntersection)
        {
            XYZ[] results = new XYZ[4];
            FreeFormCurve firstTriangleCurve = null;
            FreeFormCurve secondTriangleCurve = null;
            // The edges are v0–v1, v2–v1 and v2–v0, so together they cover the whole triangle
            // boundary.
            Line[] triangle1Lines = new Line[3];
            triangle1Lines[0] = Line.CreateBound(triangle1.get_Vertex(0), triangle1.get_Vertex(1));
            triangle1Lines[1] = Line.CreateBound(triangle1.get_Vertex(2), triangle1.get_Vertex(1));
            triangle1Lines[2] = Line.CreateBound(triangle1.get_Vertex(2), triangle1.get_Vertex(0));
            IntersectionResultArray[] triangle1Intersections = new IntersectionResultArray[3];
            SetComparisonResult setComparisonResult = triangle1Lines[0].Intersect(planeIntersection, out triangle1Intersections[0]);
            bool bothIntersectionFound = false;
            // Subset means the edge lies on the line, so the edge itself is the clipped segment
            // and the later edges are not tested.
            if (setComparisonResult == SetComparisonResult.Subset)
            {
                firstTriangleCurve = MeshTriangleUtils.GetFreeFormLine(triangle1Lines[0]);
                bothIntersectionFound = true;
            }
            else
            {
                setComparisonResult = triangle1Lines[1].Intersect(planeIntersection, out triangle1Intersections[1]);
                if (setComparisonResult == SetComparisonResult.Subset)
                {
                    firstTriangleCurve = MeshTriangleUtils.GetFreeFormLine(triangle1Lines[1]);
                    bothIntersectionFound = true;
                }
                else
                {
                    setComparisonResult = triangle1Lines[2].Intersect(planeIntersection, out triangle1Intersections[2]);
                    if (setComparisonResult == SetComparisonResult.Subset)
                    {
                        firstTriangleCurve = MeshTriangleUtils.GetFreeFormLine(triangle1Lines[2]);
                        bothIntersectionFound = true;
                    }
                }
            }

            // Otherwise takes the first hit on each edge. A line through a vertex is reported by
            // two edges at the same point, so results[1] is then replaced by the third edge's hit.
            // For example, a line through v1 and the middle of v2–v0: edges 0 and 1 both give v1,
            // and edge 2 gives the other end.
            if (!bothIntersectionFound)
            {
                if (triangle1Intersections[0] != null && triangle1Intersections[0].Size > 0)
                {
                    results[0] = triangle1Intersections[0][0].XYZPoint;
                }
                if (triangle1Intersections[1] != null && triangle1Intersections[1].Size > 0)
                {
                    if (results[0] == null)
                    {
                        results[0] = triangle1Intersections[1][0].XYZPoint;
                    }
                    else
                    {
                        results[1] = triangle1Intersections[1][0].XYZPoint;
                    }
                }
                if (results[1] == null || results[1].IsAlmostEqualTo(results[0]))
                {
                    if (triangle1Intersections[2] != null && triangle1Intersections[2].Size > 0)
                    {
                        results[1] = triangle1Intersections[2][0].XYZPoint;
                        triangle1Intersections[2] = null;
                    }
                }

                // A failure while building the segment returns null for this pair instead of
                // throwing.
                try
                {
                    // One point or none means the line misses the triangle.
                    if (results[0] == null || results[1] == null)
                    {
                        return null;
                    }
                    // If the two points are almost equal, the line only touches the triangle;
                    // firstTriangleCurve stays null and the check below returns null.
                    if (!results[0].IsAlmostEqualTo(results[1]))
                    {
                        firstTriangleCurve = FreeFormCurve.CreateBound(results[0], results[1]);
                    }
                }
                catch
                {
                    return null;
                }
            }

            if (firstTriangleCurve == null )
            {
                return null;
            }

            // Applies the same clipping to the second triangle, storing its end points in
            // results[2] and results[3] so the first triangle's points are kept.
            Line[] triangle2Lines = new Line[3];
            triangle2Lines[0] = Line.CreateBound(triangle2.get_Vertex(0), triangle2.get_Vertex(1));
            triangle2Lines[1] = Line.CreateBound(triangle2.get_Vertex(2), triangle2.get_Vertex(1));
            triangle2Lines[2] = Line.CreateBound(triangle2.get_Vertex(2), triangle2.get_Vertex(0));
            IntersectionResultArray[] triangle2Intersections = new IntersectionResultArray[3];
            setComparisonResult = triangle2Lines[0].Intersect(planeIntersection, out triangle2Intersections[0]);
            bothIntersectionFound = false;
            if (setComparisonResult == SetComparisonResult.Subset)
            {
                secondTriangleCurve = MeshTriangleUtils.GetFreeFormLine(triangle2Lines[0]);
                bothIntersectionFound = true;
            }
            else
            {
                setComparisonResult = triangle2Lines[1].Intersect(planeIntersection, out triangle2Intersections[1]);
                if (setComparisonResult == SetComparisonResult.Subset)
                {
                    secondTriangleCurve = MeshTriangleUtils.GetFreeFormLine(triangle2Lines[1]);
                    bothIntersectionFound = true;
                }
                else
                {
                    setComparisonResult = triangle2Lines[2].Intersect(planeIntersection, out triangle2Intersections[2]);
                    if (setComparisonResult == SetComparisonResult.Subset)
                    {
                        secondTriangleCurve = MeshTriangleUtils.GetFreeFormLine(triangle2Lines[2]);
                        bothIntersectionFound = true;
                    }
                }
            }

            if (!bothIntersectionFound)
            {
                if (triangle2Intersections[0] != null && triangle2Intersections[0].Size > 0)
                {
                    results[2] = triangle2Intersections[0][0].XYZPoint;
                }
                if (triangle2Intersections[1] != null && triangle2Intersections[1].Size > 0)
                {
                    if (results[2] == null)
                    {
                        results[2] = triangle2Intersections[1][0].XYZPoint;
                    }
                    else
                    {
                        results[3] = triangle2Intersections[1][0].XYZPoint;
                    }
                }
                if (results[3] == null || results[3].IsAlmostEqualTo(results[2]))
                {
                    if (triangle2Intersections[2] != null && triangle2Intersections[2].Size > 0)
                    {
                        results[3] = triangle2Intersections[2][0].XYZPoint;
                        triangle2Intersections[2] = null;
                    }
                }

                try
                {
                    if (results[2] == null || results[3] == null)
                    {
                        return null;
                    }
                    if (!results[2].IsAlmostEqualTo(results[3]))
                    {
                        secondTriangleCurve = FreeFormCurve.CreateBound(results[2], results[3]);
                    }
                }
                catch
                {
                    return null;
                }
            }

            if (secondTriangleCurve == null)
            {
                return null;
            }

            // Both segments lie on the same line, so their common part is a one-dimensional
            // overlap.
            return Intersect2D_2Segments(firstTriangleCurve, secondTriangleCurve);
        }

        /// <summary>
        /// Orders each segment's ends with Min and Max, takes the later start and the earlier end,
        /// and returns that range unless it is reversed or a single point. For example,
        /// (0,0,0)–(2,0,0) and (3,0,0)–(1,0,0) give starts (0,0,0) and (1,0,0) and ends (2,0,0) and
        /// (3,0,0), so the overlap is (1,0,0)–(2,0,0).
        /// </summary>
        private static FreeFormCurve Intersect2D_2Segments(FreeFormCurve S1, FreeFormCurve S2)
        {
            XYZ p = S1.GetEndPoint(0);
            XYZ q = S1.GetEndPoint(1);
            XYZ p2 = S2.GetEndPoint(0);
            XYZ q2 = S2.GetEndPoint(1);
            XYZ p3 = Max(Min(p, q), Min(p2, q2));
            XYZ q3 = Min(Max(p, q), Max(p2, q2));
            // Min returns one of its own arguments, so this test holds when p3 does not come after
            // q3. Disjoint segments put p3 after q3 and return null.
            if (p3 == Min(p3, q3) && !p3.IsAlmostEqualTo(q3))
            {
                return FreeFormCurve.CreateBound(p3, q3);
            }
            return null;
        }

        /// <summary>
        /// Compares X, then Y, then Z, treating differences within tolerance as equal, and returns
        /// the smaller point. When all three tie it returns p.
        /// </summary>
        private static XYZ Min(XYZ p, XYZ q)
        {
            if (p.X - q.X > DoubleUtils.GetTolerance())
            {
                return q;
            }
            if (q.X - p.X > DoubleUtils.GetTolerance())
            {
                return p;
            }
            if (p.Y - q.Y > DoubleUtils.GetTolerance())
            {
                return q;
            }
            if (q.Y - p.Y > DoubleUtils.GetTolerance())
            {
                return p;
            }
            if (p.Z - q.Z > DoubleUtils.GetTolerance())
            {
                return q;
            }
            return p;
        }

        /// <summary>
        /// Uses the same order and tolerance as Min but returns the larger point, and returns q
        /// when all three tie.
        /// </summary>
        private static XYZ Max(XYZ p, XYZ q)
        {
            if (p.X - q.X > DoubleUtils.GetTolerance())
            {
                return p;
            }
            if (q.X - p.X > DoubleUtils.GetTolerance())
            {
                return q;
            }
            if (p.Y - q.Y > DoubleUtils.GetTolerance())
            {
                return p;
            }
            if (q.Y - p.Y > DoubleUtils.GetTolerance())
            {
                return q;
            }
            if (p.Z - q.Z > DoubleUtils.GetTolerance())
            {
                return p;
            }
            return q;
        }
    }
}

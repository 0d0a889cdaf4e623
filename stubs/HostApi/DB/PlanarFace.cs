// Stand-in for the host's API: a flat face bounded by one polygon.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The face is one polygon with straight edges, and EdgeLoops builds a single loop. Face-face
    /// intersection only handles another PlanarFace; any other face gives NonIntersecting. Curve
    /// intersection only looks for sign changes between the curve's tessellated points. A curve
    /// lying in the face's plane therefore finds no crossing and gives Disjoint, unlike Revit,
    /// which reports Subset.
    /// </summary>
    public class PlanarFace : Face
    {
        private readonly List<XYZ> m_polygon;
        private readonly Plane m_plane;

        /// <summary>Stand-in plumbing: the face inside a polygon; its normal follows the polygon's winding.</summary>
        public PlanarFace(IList<XYZ> polygon)
        {
            m_polygon = polygon.ToList();
            var normal = XYZ.Zero;
            for (int i = 0; i < m_polygon.Count; i++)
                normal = normal + m_polygon[i].CrossProduct(m_polygon[(i + 1) % m_polygon.Count]);
            var xVector = (m_polygon[1] - m_polygon[0]).Normalize();
            m_plane = Plane.CreateByOriginAndBasis(m_polygon[0], xVector, normal.Normalize().CrossProduct(xVector));
        }

        /// <summary>Stand-in plumbing: the corners of the face.</summary>
        public IList<XYZ> Polygon => m_polygon;

        public XYZ FaceNormal => m_plane.Normal;
        public XYZ Origin => m_plane.Origin;
        public XYZ XVector => m_plane.XVec;
        public XYZ YVector => m_plane.YVec;

        public override EdgeArrayArray EdgeLoops
        {
            get
            {
                var loop = new EdgeArray();
                for (int i = 0; i < m_polygon.Count; i++) loop.Append(new Edge(Line.CreateBound(m_polygon[i], m_polygon[(i + 1) % m_polygon.Count])));
                var loops = new EdgeArrayArray();
                loops.Append(loop);
                return loops;
            }
        }

        public override XYZ ComputeNormal(UV point) => FaceNormal;
        public override XYZ Evaluate(UV point) => Origin + XVector * point.U + YVector * point.V;
        public override Plane GetSurface() => m_plane;

        public bool IsInside(XYZ point)
        {
            m_plane.Project(point, out var uv, out _);
            bool inside = false;
            for (int i = 0, j = m_polygon.Count - 1; i < m_polygon.Count; j = i++)
            {
                m_plane.Project(m_polygon[i], out var a, out _);
                m_plane.Project(m_polygon[j], out var b, out _);
                if ((a.V > uv.V) != (b.V > uv.V) && uv.U < (b.U - a.U) * (uv.V - a.V) / (b.V - a.V) + a.U) inside = !inside;
            }
            // A point on the boundary counts as inside.
            return inside || EdgeLoops[0].Any(edge => edge.AsCurve().Distance(point) < XYZ.Tolerance);
        }

        public override IntersectionResult Project(XYZ point)
        {
            m_plane.Project(point, out var uv, out var distance);
            var projected = Evaluate(uv);
            return IsInside(projected) ? new IntersectionResult { XYZPoint = projected, UVPoint = uv, Distance = distance } : null;
        }

        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = null;
            var found = new IntersectionResultArray();
            var points = curve.Tessellate();
            for (int i = 1; i < points.Count; i++)
            {
                double d0 = (points[i - 1] - Origin).DotProduct(FaceNormal), d1 = (points[i] - Origin).DotProduct(FaceNormal);
                if (d0 * d1 > 0 || Math.Abs(d0 - d1) < 1e-12) continue;
                var guess = points[i - 1] + (points[i] - points[i - 1]) * (d0 / (d0 - d1));
                var onCurve = curve.Project(guess);
                if (!IsInside(onCurve.XYZPoint) || found.Any(r => r.XYZPoint.IsAlmostEqualTo(onCurve.XYZPoint))) continue;
                m_plane.Project(onCurve.XYZPoint, out var uv, out _);
                found.Add(new IntersectionResult { XYZPoint = onCurve.XYZPoint, Parameter = onCurve.Parameter, UVPoint = uv });
            }
            if (found.Size == 0) return SetComparisonResult.Disjoint;
            results = found;
            return SetComparisonResult.Overlap;
        }

        /// <summary>The segment where the two faces' planes meet, inside both faces.</summary>
        public override FaceIntersectionFaceResult Intersect(Face face, out Curve result)
        {
            result = null;
            if (!(face is PlanarFace other)) return FaceIntersectionFaceResult.NonIntersecting;
            var direction = FaceNormal.CrossProduct(other.FaceNormal);
            if (direction.IsZeroLength()) return FaceIntersectionFaceResult.NonIntersecting;
            // A point on both planes: the combination of the two normals that meets both plane equations.
            double h1 = FaceNormal.DotProduct(Origin), h2 = other.FaceNormal.DotProduct(other.Origin), n12 = FaceNormal.DotProduct(other.FaceNormal);
            double det = 1 - n12 * n12, c1 = (h1 - h2 * n12) / det, c2 = (h2 - h1 * n12) / det;
            var line = Line.CreateUnbound(FaceNormal * c1 + other.FaceNormal * c2, direction);
            var inBoth = new List<double>();
            foreach (var candidate in new[] { this, other })
            {
                foreach (var edge in candidate.EdgeLoops[0])
                {
                    if (line.Intersect(edge.AsCurve(), out var crossings) != SetComparisonResult.Overlap) continue;
                    foreach (var crossing in crossings)
                    {
                        if (IsInside(crossing.XYZPoint) && other.IsInside(crossing.XYZPoint)) inBoth.Add(line.Project(crossing.XYZPoint).Parameter);
                    }
                }
            }
            if (inBoth.Count < 2 || inBoth.Max() - inBoth.Min() < XYZ.Tolerance) return FaceIntersectionFaceResult.NonIntersecting;
            result = Line.CreateBound(line.Evaluate(inBoth.Min(), false), line.Evaluate(inBoth.Max(), false));
            return FaceIntersectionFaceResult.Intersecting;
        }

        /// <summary>A fan of triangles from the first corner (the faces the stand-in makes are convex).</summary>
        public override Mesh Triangulate()
        {
            var triangles = new List<MeshTriangle>();
            for (int i = 1; i + 1 < m_polygon.Count; i++) triangles.Add(new MeshTriangle(m_polygon[0], m_polygon[i], m_polygon[i + 1]));
            return new Mesh(triangles);
        }
    }
}

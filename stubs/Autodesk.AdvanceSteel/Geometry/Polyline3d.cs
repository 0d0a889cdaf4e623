// Stand-in for the steel modelling library: a polyline, its vertices with what each segment is, and the plane geometry its callers need (normal, projection, intersections, containment).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AdvanceSteel.Geometry
{
    [Serializable]
    public class Polyline3d
    {
        private const double Tolerance = 1e-9;
        private readonly List<Point3d> m_vertices = new List<Point3d>();
        private readonly List<VertexInfo> m_infos = new List<VertexInfo>();

        public Polyline3d() { }

        public Polyline3d(Point3d[] vertices, VertexInfo[] vertexInfos, bool closed, bool update)
        {
            for (int i = 0; i < vertices.Length; i++)
                Append(vertices[i], vertexInfos != null && i < vertexInfos.Length ? vertexInfos[i] : VertexInfo.kNone, false);
            IsClosed = closed;
        }

        /// <summary>A polyline of straight segments, or of arcs where a bulge is given, in the plane of the normal.</summary>
        public static Polyline3d CreateFromVerticesAndBulges(Point3d[] vertices, double[] bulges, Vector3d normal, bool closed)
        {
            var infos = new VertexInfo[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
                infos[i] = bulges != null && i < bulges.Length && Math.Abs(bulges[i]) > Tolerance ? Arc(vertices[i], vertices[(i + 1) % vertices.Length], bulges[i], normal) : VertexInfo.kNone;
            return new Polyline3d(vertices, infos, closed, true);
        }

        public bool IsClosed { get; private set; } = true;
        public Point3d[] Vertices => m_vertices.Select(p => new Point3d(p)).ToArray();
        public VertexInfo[] VertexInformation => m_infos.ToArray();
        public int VertexCount => m_vertices.Count;
        public bool IsValid => m_vertices.Count > 1 || (m_vertices.Count == 1 && m_infos[0].Type != VertexInfo.VertexInfoType.Invalid);

        /// <summary>The unit normal of the polyline's plane (by Newell's sum; an arc's own normal for a single arc).</summary>
        public Vector3d PolyNormal
        {
            get
            {
                var n = new Vector3d();
                for (int i = 0; i < m_vertices.Count; i++)
                {
                    var a = m_vertices[i];
                    var b = m_vertices[(i + 1) % m_vertices.Count];
                    n.x += (a.y - b.y) * (a.z + b.z);
                    n.y += (a.z - b.z) * (a.x + b.x);
                    n.z += (a.x - b.x) * (a.y + b.y);
                }
                if (n.GetLength() < Tolerance)
                    return m_infos.FirstOrDefault(v => v.Normal != null)?.Normal ?? Vector3d.kZAxis;
                return n.Normalize();
            }
        }

        public Vector3d Normal => PolyNormal;

        public void Append(Point3d point, VertexInfo info, bool update)
        {
            m_vertices.Add(new Point3d(point));
            m_infos.Add(info ?? VertexInfo.kNone);
        }

        public void GetVertexAt(int index, out Point3d point) => point = new Point3d(m_vertices[index]);

        public void GetVertexInfoAt(int index, out VertexInfo info) => info = m_infos[index];

        /// <summary>Takes the vertices appended without an update as the polyline.</summary>
        public void Reinitialize() { }

        /// <summary>Moves each vertex along the direction onto the plane.</summary>
        public void Project(Plane plane, Vector3d direction)
        {
            var d = new Vector3d(direction).Normalize();
            double along = d.DotProduct(plane.Normal);
            if (Math.Abs(along) < Tolerance)
                return;
            for (int i = 0; i < m_vertices.Count; i++)
                m_vertices[i] = m_vertices[i] - d * (plane.GetSignedDistanceTo(m_vertices[i]) / along);
        }

        /// <summary>The points where the segments of the two polylines cross (the polylines lying in one plane).</summary>
        public void IntersectWith(Polyline3d other, out Point3d[] points)
        {
            var found = new List<Point3d>();
            foreach (var a in Segments())
                foreach (var b in other.Segments())
                    if (Intersect(a.Item1, a.Item2, b.Item1, b.Item2, out var p) && !found.Any(f => f.IsEqualTo(p)))
                        found.Add(p);
            points = found.ToArray();
        }

        /// <summary>True when every vertex of the other polyline lies inside this one.</summary>
        public bool IsDisjointInside(Polyline3d other) => other.m_vertices.Count > 0 && other.m_vertices.All(Contains);

        public bool IsEqualTo(Polyline3d other, Tol tolerance) =>
            other != null && other.m_vertices.Count == m_vertices.Count && m_vertices.Zip(other.m_vertices, (a, b) => a.IsEqualTo(b, tolerance)).All(e => e);

        private IEnumerable<Tuple<Point3d, Point3d>> Segments()
        {
            int count = IsClosed ? m_vertices.Count : m_vertices.Count - 1;
            for (int i = 0; i < count && m_vertices.Count > 1; i++)
                yield return Tuple.Create(m_vertices[i], m_vertices[(i + 1) % m_vertices.Count]);
        }

        /// <summary>Whether the point lies inside the polygon, counted in the polygon's plane.</summary>
        private bool Contains(Point3d point)
        {
            var n = PolyNormal;
            var u = n.GetPerpVector();
            var v = n.CrossProduct(u);
            var origin = m_vertices[0];
            Func<Point3d, Tuple<double, double>> flat = p => Tuple.Create(p.Subtract(origin).DotProduct(u), p.Subtract(origin).DotProduct(v));
            var q = flat(point);
            bool inside = false;
            for (int i = 0, j = m_vertices.Count - 1; i < m_vertices.Count; j = i++)
            {
                var a = flat(m_vertices[i]);
                var b = flat(m_vertices[j]);
                if ((a.Item2 > q.Item2) != (b.Item2 > q.Item2) && q.Item1 < (b.Item1 - a.Item1) * (q.Item2 - a.Item2) / (b.Item2 - a.Item2) + a.Item1)
                    inside = !inside;
            }
            return inside;
        }

        private static bool Intersect(Point3d a0, Point3d a1, Point3d b0, Point3d b1, out Point3d point)
        {
            point = null;
            var da = a1 - a0;
            var db = b1 - b0;
            var cross = da.CrossProduct(db);
            double denominator = cross.DotProduct(cross);
            if (denominator < Tolerance)
                return false;
            var w = b0 - a0;
            double s = w.CrossProduct(db).DotProduct(cross) / denominator;
            double t = w.CrossProduct(da).DotProduct(cross) / denominator;
            if (s < -Tolerance || s > 1 + Tolerance || t < -Tolerance || t > 1 + Tolerance)
                return false;
            var pa = a0 + da * s;
            var pb = b0 + db * t;
            if (pa.DistanceTo(pb) > 1e-6)
                return false;
            point = pa;
            return true;
        }

        private static VertexInfo Arc(Point3d start, Point3d end, double bulge, Vector3d normal)
        {
            double chord = start.DistanceTo(end);
            double sagitta = Math.Abs(bulge) * chord / 2.0;
            double radius = (chord * chord / 4.0 + sagitta * sagitta) / (2.0 * sagitta);
            var middle = start + (end - start) * 0.5;
            var toCenter = new Vector3d(normal).CrossProduct(end - start).Normalize() * ((radius - sagitta) * Math.Sign(bulge));
            return new VertexInfo(radius, middle + toCenter, normal);
        }
    }
}

// Stand-in for the host's API: a chain of curves, each starting where the one before it ends.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> m_curves = new List<Curve>();

        /// <summary>
        /// Append adds the curve without checking that it starts where the loop ends; Revit's
        /// Append throws for a curve that is not contiguous, as Create does here.
        /// </summary>
        public void Append(Curve curve) => m_curves.Add(curve);

        /// <summary>The plane of a planar loop: through its first point, normal to two of its directions.</summary>
        public Plane GetPlane()
        {
            var points = new List<XYZ>();
            foreach (var curve in m_curves) { points.Add(curve.GetEndPoint(0)); points.Add(curve.GetEndPoint(1)); }
            if (points.Count < 3) return null;
            var origin = points[0];
            var u = points[1] - origin;
            for (int i = 2; i < points.Count; i++)
            {
                var normal = u.CrossProduct(points[i] - origin);
                if (!normal.IsZeroLength()) return Plane.CreateByNormalAndOrigin(normal.Normalize(), origin);
            }
            return null;
        }

        public static CurveLoop Create(IList<Curve> curves)
        {
            var loop = new CurveLoop();
            foreach (var curve in curves)
            {
                if (loop.m_curves.Count > 0 && !loop.m_curves[loop.m_curves.Count - 1].GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(0)))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The curves are not contiguous.");
                loop.m_curves.Add(curve);
            }
            return loop;
        }

        public static CurveLoop CreateViaCopy(CurveLoop original) => Create(original.m_curves.Select(c => c.Clone()).ToList());

        /// <summary>Each curve moved by its own distance to the side of direction x normal, corners of straight neighbours met again.</summary>
        public static CurveLoop CreateViaOffset(CurveLoop original, IList<double> offsetDistances, XYZ normal)
        {
            var moved = new List<Curve>();
            for (int i = 0; i < original.m_curves.Count; i++)
            {
                var curve = original.m_curves[i];
                var chord = curve.GetEndPoint(0).IsAlmostEqualTo(curve.GetEndPoint(1)) ? null : Line.CreateBound(curve.GetEndPoint(0), curve.GetEndPoint(1));
                if (!(curve is Line line) && (chord == null || curve.Tessellate().Any(p => chord.Distance(p) > XYZ.Tolerance)))
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException("The stand-in offsets straight curves only.");
                line = curve as Line ?? chord;
                var shift = Transform.Identity;
                shift.Origin = line.Direction.CrossProduct(normal).Normalize() * offsetDistances[i];
                moved.Add(line.CreateTransformed(shift));
            }
            var result = new CurveLoop();
            bool closed = original.m_curves.Count > 2 && original.m_curves[0].GetEndPoint(0).IsAlmostEqualTo(original.m_curves[original.m_curves.Count - 1].GetEndPoint(1));
            int n = moved.Count;
            for (int i = 0; i < n; i++)
            {
                XYZ start = moved[i].GetEndPoint(0), end = moved[i].GetEndPoint(1);
                if (i > 0 || closed) start = Corner((Line)moved[(i + n - 1) % n], (Line)moved[i]) ?? start;
                if (i + 1 < n || closed) end = Corner((Line)moved[i], (Line)moved[(i + 1) % n]) ?? end;
                result.m_curves.Add(Line.CreateBound(start, end));
            }
            return result;
        }

        private static XYZ Corner(Line first, Line second)
        {
            var a = Line.CreateUnbound(first.Origin, first.Direction);
            var b = Line.CreateUnbound(second.Origin, second.Direction);
            return a.Intersect(b, out var results) == SetComparisonResult.Overlap ? results[0].XYZPoint : null;
        }

        public void Flip()
        {
            var reversed = m_curves.Select(c => c.CreateReversed()).Reverse().ToList();
            m_curves.Clear();
            m_curves.AddRange(reversed);
        }

        /// <summary>
        /// This gives true whenever some end point is not collinear with the first two, even for a
        /// loop that does not lie in one plane, where Revit tests planarity.
        /// </summary>
        public bool HasPlane() => GetPlane() != null;

        public CurveLoopIterator GetCurveLoopIterator() => new CurveLoopIterator(m_curves);

        public IEnumerator<Curve> GetEnumerator() => m_curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

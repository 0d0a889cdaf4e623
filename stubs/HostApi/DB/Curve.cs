// Stand-in for the host's API: a curve over a parameter range, bounded between two end points or unbound.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class Curve : GeometryObject
    {
        protected XYZ m_start;
        protected XYZ m_end;
        protected double m_param0;
        protected double m_param1 = 1.0;
        protected bool m_bound = true;

        public bool IsBound => m_bound;
        /// <summary>
        /// Unless a subclass overrides it, Length here is the summed chord length of the
        /// tessellation (48 pieces by default), so only an approximation, where Revit gives the
        /// curve's exact length.
        /// </summary>
        public virtual double Length => ApproximateLength;

        /// <summary>The length of the curve's tessellation.</summary>
        public double ApproximateLength
        {
            get
            {
                var points = Tessellate();
                double length = 0.0;
                for (int i = 1; i < points.Count; i++) length += points[i - 1].DistanceTo(points[i]);
                return length;
            }
        }

        /// <summary>
        /// Here any index other than 0 gives the end point, and an unbound curve still returns its
        /// stored points; Revit throws for an index other than 0 or 1.
        /// </summary>
        public XYZ GetEndPoint(int index) => index == 0 ? m_start : m_end;
        public double GetEndParameter(int index) => index == 0 ? m_param0 : m_param1;

        public abstract Curve CreateTransformed(Transform transform);
        public abstract Curve CreateReversed();

        /// <summary>The point at a raw parameter of the curve's own parametrization.</summary>
        protected abstract XYZ EvaluateRaw(double parameter);

        /// <summary>The number of pieces that the tessellation and the numeric searches cut the range into.</summary>
        protected virtual int Pieces => 48;

        public XYZ Evaluate(double parameter, bool normalized) => EvaluateRaw(normalized ? ComputeRawParameter(parameter) : parameter);

        public double ComputeRawParameter(double normalizedParameter) => m_param0 + normalizedParameter * (m_param1 - m_param0);
        public double ComputeNormalizedParameter(double rawParameter) => (rawParameter - m_param0) / (m_param1 - m_param0);

        /// <summary>Point (Origin), first (BasisX) and second (BasisY) derivatives at a parameter, by central differences.</summary>
        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            double t = normalized ? ComputeRawParameter(parameter) : parameter;
            // The derivatives are central differences with step h = 1e-5 × max(range, 1), so
            // approximate, where Revit evaluates them exactly.
            double h = Math.Max(Math.Abs(m_param1 - m_param0), 1.0) * 1e-5;
            XYZ p = EvaluateRaw(t), before = EvaluateRaw(t - h), after = EvaluateRaw(t + h);
            var first = (after - before) / (2 * h);
            var second = (after - p * 2 + before) / (h * h);
            if (normalized)
            {
                first = first * (m_param1 - m_param0);
                second = second * ((m_param1 - m_param0) * (m_param1 - m_param0));
            }
            var result = Transform.Identity;
            result.Origin = p;
            result.BasisX = first;
            result.BasisY = second;
            result.BasisZ = first.CrossProduct(second);
            return result;
        }

        /// <summary>
        /// Here the range is always cut into Pieces equal steps (49 points by default, even for a
        /// straight curve), where Revit tessellates adaptively and gives a line just its two end
        /// points.
        /// </summary>
        public virtual IList<XYZ> Tessellate()
        {
            var points = new List<XYZ>();
            for (int i = 0; i <= Pieces; i++) points.Add(EvaluateRaw(m_param0 + (m_param1 - m_param0) * i / Pieces));
            return points;
        }

        public void MakeBound(double startParameter, double endParameter)
        {
            if (endParameter <= startParameter)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The end parameter must be greater than the start parameter.");
            m_param0 = startParameter;
            m_param1 = endParameter;
            m_bound = true;
            m_start = EvaluateRaw(startParameter);
            m_end = EvaluateRaw(endParameter);
        }

        public void MakeUnbound() => m_bound = false;

        public Curve Clone() => (Curve)MemberwiseClone();

        /// <summary>The closest point of the curve (within its bounds when bound): sampled, then refined by bisection of the range.</summary>
        public virtual IntersectionResult Project(XYZ point)
        {
            // The search never leaves the stored parameter range and never reads m_bound, so an
            // unbound curve projects like a bound one; in Revit an unbound curve extends without
            // end.
            double best = m_param0, bestDistance = double.MaxValue, step = (m_param1 - m_param0) / Pieces;
            for (int i = 0; i <= Pieces; i++)
            {
                double t = m_param0 + step * i, d = EvaluateRaw(t).DistanceTo(point);
                if (d < bestDistance) { bestDistance = d; best = t; }
            }
            for (int i = 0; i < 60; i++)
            {
                step /= 2;
                foreach (var t in new[] { best - step, best + step })
                {
                    if (t < m_param0 || t > m_param1) continue;
                    double d = EvaluateRaw(t).DistanceTo(point);
                    if (d < bestDistance) { bestDistance = d; best = t; }
                }
            }
            var closest = EvaluateRaw(best);
            return new IntersectionResult { XYZPoint = closest, Parameter = best, Distance = closest.DistanceTo(point) };
        }

        public double Distance(XYZ point) => Project(point).Distance;

        /// <summary>Where the two curves meet: Overlap with the points, Disjoint when they don't, Equal/Subset/Superset when they lie on each other.</summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            var mine = Tessellate();
            var others = curve.Tessellate();
            bool mineOnOther = mine.All(p => curve.Distance(p) < XYZ.Tolerance);
            bool otherOnMine = others.All(p => Distance(p) < XYZ.Tolerance);
            if (mineOnOther && otherOnMine) return SetComparisonResult.Equal;
            if (mineOnOther) return SetComparisonResult.Subset;
            if (otherOnMine) return SetComparisonResult.Superset;
            var results = new IntersectionResultArray();
            for (int i = 1; i < mine.Count; i++)
            {
                for (int j = 1; j < others.Count; j++)
                {
                    if (!SegmentsClosest(mine[i - 1], mine[i], others[j - 1], others[j], out var guess)) continue;
                    var onThis = Project(guess);
                    var onOther = curve.Project(onThis.XYZPoint);
                    for (int k = 0; k < 20 && onThis.XYZPoint.DistanceTo(onOther.XYZPoint) > 1e-12; k++)
                    {
                        onThis = Project(onOther.XYZPoint);
                        onOther = curve.Project(onThis.XYZPoint);
                    }
                    if (onThis.XYZPoint.DistanceTo(onOther.XYZPoint) > 1e-6) continue;
                    if (results.Any(r => r.XYZPoint.IsAlmostEqualTo(onThis.XYZPoint))) continue;
                    results.Add(new IntersectionResult { XYZPoint = onThis.XYZPoint, Parameter = onThis.Parameter, UVPoint = new UV(onThis.Parameter, onOther.Parameter) });
                }
            }
            if (results.Size == 0) return SetComparisonResult.Disjoint;
            resultArray = results;
            return SetComparisonResult.Overlap;
        }

        /// <summary>The closest pair of points of the two curves (one pair), found by alternating projections from the closest sample.</summary>
        public void ComputeClosestPoints(Curve otherCurve, bool withinFirstCurveBounds, bool withinSecondCurveBounds, bool returnAllCriticalPoints, ref IList<ClosestPointsPairBetweenTwoCurves> resultList)
        {
            // withinFirstCurveBounds, withinSecondCurveBounds and returnAllCriticalPoints are
            // ignored here and the list always holds exactly one pair, while Revit honours these
            // flags.
            var mine = Tessellate();
            XYZ best = mine[0];
            double bestDistance = double.MaxValue;
            foreach (var p in mine)
            {
                double d = otherCurve.Distance(p);
                if (d < bestDistance) { bestDistance = d; best = p; }
            }
            var onThis = Project(best);
            var onOther = otherCurve.Project(onThis.XYZPoint);
            for (int k = 0; k < 50; k++)
            {
                onThis = Project(onOther.XYZPoint);
                onOther = otherCurve.Project(onThis.XYZPoint);
            }
            resultList = new List<ClosestPointsPairBetweenTwoCurves>
            {
                new ClosestPointsPairBetweenTwoCurves
                {
                    XYZPointOnFirstCurve = onThis.XYZPoint, ParameterOnFirstCurve = onThis.Parameter,
                    XYZPointOnSecondCurve = onOther.XYZPoint, ParameterOnSecondCurve = onOther.Parameter,
                    Distance = onThis.XYZPoint.DistanceTo(onOther.XYZPoint),
                },
            };
        }

        /// <summary>The midpoint of the closest points of two segments when they come within a loose tolerance.</summary>
        private static bool SegmentsClosest(XYZ p0, XYZ p1, XYZ q0, XYZ q1, out XYZ point)
        {
            XYZ u = p1 - p0, v = q1 - q0, w = p0 - q0;
            double a = u.DotProduct(u), b = u.DotProduct(v), c = v.DotProduct(v), d = u.DotProduct(w), e = v.DotProduct(w);
            double denominator = a * c - b * b;
            double s = denominator < 1e-14 ? 0.0 : Math.Max(0, Math.Min(1, (b * e - c * d) / denominator));
            double t = c < 1e-14 ? 0.0 : Math.Max(0, Math.Min(1, (b * s + e) / c));
            s = a < 1e-14 ? 0.0 : Math.Max(0, Math.Min(1, (b * t - d) / a));
            XYZ onP = p0 + u * s, onQ = q0 + v * t;
            point = (onP + onQ) / 2;
            double segment = Math.Sqrt(Math.Max(a, c));
            return onP.DistanceTo(onQ) < Math.Max(1e-6, segment * 0.05);
        }
    }
}

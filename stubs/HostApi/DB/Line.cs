// Stand-in for the host's API: a straight line, bound between two points or unbound; its parameter is the distance from its origin.
namespace Autodesk.Revit.DB
{
    public class Line : Curve
    {
        private readonly XYZ m_origin;
        private readonly XYZ m_direction;

        private Line(XYZ origin, XYZ direction, double param0, double param1, bool bound)
        {
            m_origin = origin;
            m_direction = direction.Normalize();
            m_param0 = param0;
            m_param1 = param1;
            m_bound = bound;
            m_start = EvaluateRaw(param0);
            m_end = EvaluateRaw(param1);
        }

        public XYZ Origin => m_origin;
        public XYZ Direction => m_direction;
        public override double Length => m_bound ? m_param1 - m_param0 : double.PositiveInfinity;

        protected override XYZ EvaluateRaw(double parameter) => m_origin + m_direction * parameter;
        protected override int Pieces => 1;

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            // This refuses only points that count as almost equal; the host also throws this
            // exception when the length is shorter than its short-curve tolerance.
            if (endpoint1.IsAlmostEqualTo(endpoint2))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentsInconsistentException("The points are too close together.");
            }
            return new Line(endpoint1, endpoint2 - endpoint1, 0.0, endpoint1.DistanceTo(endpoint2), true);
        }

        /// <summary>An unbound line; its tessellation and searches use a long stretch either side of the origin.</summary>
        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, direction, -1e4, 1e4, false);

        public override IntersectionResult Project(XYZ point)
        {
            double t = (point - m_origin).DotProduct(m_direction);
            if (m_bound) t = System.Math.Max(m_param0, System.Math.Min(m_param1, t));
            var closest = EvaluateRaw(t);
            return new IntersectionResult { XYZPoint = closest, Parameter = t, Distance = closest.DistanceTo(point) };
        }

        public override Curve CreateTransformed(Transform transform) =>
            new Line(transform.OfPoint(m_origin), transform.OfVector(m_direction), m_param0, m_param1, m_bound);

        public override Curve CreateReversed() => new Line(m_origin, -m_direction, -m_param1, -m_param0, m_bound);
    }
}

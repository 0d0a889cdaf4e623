// Stand-in for the host's API: a circular arc; its parameter is the angle from its X direction.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A circular arc kept as center, radius and two unit directions, where angle t maps to Center
    /// + (XDirection·cos t + YDirection·sin t)·Radius; Create puts angle 0 at end0 and takes end1's
    /// angle about the normal, in [0, 2π).
    /// </summary>
    public class Arc : Curve
    {
        private Arc(XYZ center, double radius, XYZ xDirection, XYZ yDirection, double startAngle, double endAngle)
        {
            Center = center;
            Radius = radius;
            XDirection = xDirection.Normalize();
            YDirection = yDirection.Normalize();
            m_param0 = startAngle;
            m_param1 = endAngle;
            m_start = EvaluateRaw(startAngle);
            m_end = EvaluateRaw(endAngle);
        }

        public XYZ Center { get; }
        public double Radius { get; }
        public XYZ XDirection { get; }
        public XYZ YDirection { get; }
        public XYZ Normal => XDirection.CrossProduct(YDirection);
        public override double Length => Radius * (m_param1 - m_param0);

        protected override XYZ EvaluateRaw(double parameter) => Center + (XDirection * Math.Cos(parameter) + YDirection * Math.Sin(parameter)) * Radius;

        /// <summary>The arc from one end to the other through a point on it.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = pointOnArc - end0, b = end1 - end0;
            var normal = a.CrossProduct(b);
            if (normal.IsZeroLength())
                throw new Autodesk.Revit.Exceptions.ArgumentsInconsistentException("The points lie on one line.");
            // Circumcenter of the triangle end0, pointOnArc, end1.
            var center = end0 + (b.CrossProduct(normal) * a.DotProduct(a) + normal.CrossProduct(a) * b.DotProduct(b)) / (2 * normal.DotProduct(normal));
            var xDirection = (end0 - center).Normalize();
            var yDirection = normal.Normalize().CrossProduct(xDirection);
            double Angle(XYZ p) { var v = p - center; var angle = Math.Atan2(v.DotProduct(yDirection), v.DotProduct(xDirection)); return angle < 0 ? angle + 2 * Math.PI : angle; }
            return new Arc(center, end0.DistanceTo(center), xDirection, yDirection, 0.0, Angle(end1));
        }

        public override Curve CreateTransformed(Transform transform) =>
            new Arc(transform.OfPoint(Center), Radius, transform.OfVector(XDirection), transform.OfVector(YDirection), m_param0, m_param1);

        public override Curve CreateReversed() => new Arc(Center, Radius, XDirection, -YDirection, -m_param1, -m_param0);
    }
}

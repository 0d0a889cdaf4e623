// Stand-in for the host's API: a spline through points, kept as the polyline through them; its parameter is the length along that polyline.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class HermiteSpline : Curve
    {
        private HermiteSpline(IList<XYZ> controlPoints)
        {
            ControlPoints = controlPoints.ToList();
            var parameters = new List<double> { 0.0 };
            for (int i = 1; i < ControlPoints.Count; i++) parameters.Add(parameters[i - 1] + ControlPoints[i - 1].DistanceTo(ControlPoints[i]));
            Parameters = new DoubleArray(parameters);
            m_param0 = 0.0;
            m_param1 = parameters[parameters.Count - 1];
            m_start = ControlPoints[0];
            m_end = ControlPoints[ControlPoints.Count - 1];
        }

        public IList<XYZ> ControlPoints { get; }
        public DoubleArray Parameters { get; }

        protected override XYZ EvaluateRaw(double parameter)
        {
            int i = 1;
            while (i < Parameters.Size - 1 && Parameters[i] < parameter) i++;
            double span = Parameters[i] - Parameters[i - 1];
            double t = span <= 0 ? 0 : (parameter - Parameters[i - 1]) / span;
            return ControlPoints[i - 1] + (ControlPoints[i] - ControlPoints[i - 1]) * t;
        }

        /// <summary>
        /// The periodic flag is ignored here, so the result is always an open curve, whereas the
        /// host closes a periodic spline back to its first point.
        /// </summary>
        public static HermiteSpline Create(IList<XYZ> controlPoints, bool periodic)
        {
            if (controlPoints == null || controlPoints.Count < 2)
                throw new Autodesk.Revit.Exceptions.ArgumentException("A spline needs at least two points.");
            return new HermiteSpline(controlPoints);
        }

        public override Curve CreateTransformed(Transform transform) => new HermiteSpline(ControlPoints.Select(transform.OfPoint).ToList());

        public override Curve CreateReversed() => new HermiteSpline(ControlPoints.Reverse().ToList());
    }
}

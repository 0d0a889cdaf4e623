// Stand-in for the native alignment engine's wrapper (part 024 wraps a native engine that can't be had): a 3d alignment,
// horizontal curves in plan, an optional vertical profile, and stationing that starts at a given station.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardenia.AlignmentCLR
{
    public class Alignment3d : IDisposable
    {
        public Alignment3d(double startStation, IEnumerable<HCurve> horizontal, VAlignment vertical)
        {
            StartStation = startStation;
            Horizontal = horizontal.ToList();
            Vertical = vertical;
        }

        public double StartStation { get; }
        public IList<HCurve> Horizontal { get; }
        public VAlignment Vertical { get; }
        public double Length => Horizontal.Sum(c => c.Length);

        public static bool succeeded(StatusCode code) => (int)code < 100;

        public static bool warning(StatusCode code) => code != StatusCode.kSuccess && succeeded(code);

        public double GetDistanceAtStation(double station) => station - StartStation;

        public double GetStationAtDistance(double distance) => StartStation + distance;

        public StatusCode GetPointAtDistance(double distance, Vec3d point) => GetPointAtDistance(distance, point, new Vec3d());

        /// <summary>The 3d point at a distance along the plan, with the plan tangent; the elevation comes from the profile, 0 without one.</summary>
        public StatusCode GetPointAtDistance(double distance, Vec3d point, Vec3d tangent)
        {
            if (distance < -1e-9 || distance > Length + 1e-9 || Horizontal.Count == 0)
            {
                return StatusCode.kOutOfRange;
            }
            var remaining = distance;
            var curve = Horizontal.FirstOrDefault(c => (remaining -= c.Length) <= 1e-9) ?? Horizontal.Last();
            var plan = curve.PointAt(curve.Length + Math.Min(remaining, 0), out var direction);
            var elevation = 0.0;
            if (Vertical != null && !Vertical.GetElevationAtDistance(distance, out elevation))
            {
                return StatusCode.kOutOfRange;
            }
            point.X = plan.X; point.Y = plan.Y; point.Z = elevation;
            tangent.X = direction.X; tangent.Y = direction.Y; tangent.Z = 0;
            return StatusCode.kSuccess;
        }

        /// <summary>The distance along the plan of the point closest to (x, y).</summary>
        public double GetDistanceAtPoint(double x, double y)
        {
            double best = 0, bestSquared = double.MaxValue, start = 0;
            foreach (var curve in Horizontal)
            {
                var along = curve.Type == HCurveType.kArc ? ArcDistance(curve, x, y) : LineDistance(curve, x, y);
                var p = curve.PointAt(along, out _);
                var squared = Math.Pow(p.X - x, 2) + Math.Pow(p.Y - y, 2);
                if (squared < bestSquared)
                {
                    bestSquared = squared;
                    best = start + along;
                }
                start += curve.Length;
            }
            return best;
        }

        /// <summary>The distance from a line's start to the foot of the perpendicular from (x, y), kept on the line.</summary>
        private static double LineDistance(HCurve line, double x, double y)
        {
            var dx = line.End.X - line.Start.X;
            var dy = line.End.Y - line.Start.Y;
            return line.Length == 0 ? 0 : Math.Max(0, Math.Min(line.Length, ((x - line.Start.X) * dx + (y - line.Start.Y) * dy) / line.Length));
        }

        /// <summary>The distance from an arc's start to where the ray from its center through (x, y) meets it, else to the nearer end.</summary>
        private static double ArcDistance(HCurve arc, double x, double y)
        {
            var startAngle = Math.Atan2(arc.Start.Y - arc.Center.Y, arc.Start.X - arc.Center.X);
            var turned = Math.Sign(arc.Sweep) * (Math.Atan2(y - arc.Center.Y, x - arc.Center.X) - startAngle);
            turned = (turned % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);
            if (turned <= Math.Abs(arc.Sweep))
            {
                return arc.Radius * turned;
            }
            // Past the end: the nearer end, by the angle left to either.
            return turned - Math.Abs(arc.Sweep) < 2 * Math.PI - turned ? arc.Length : 0;
        }

        /// <summary>The tangent turned a quarter to the right in plan.</summary>
        public static Vec3d GetPerpendicular(Vec3d tangent) => new Vec3d { X = tangent.Y, Y = -tangent.X, Z = 0 };

        public void Dispose()
        {
        }
    }
}

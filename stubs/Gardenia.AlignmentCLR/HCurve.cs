// Stand-in for the native alignment engine's wrapper: one horizontal curve, a line or a circular arc in plan.
using System;

namespace Gardenia.AlignmentCLR
{
    public class HCurve
    {
        /// <summary>A line from start to end.</summary>
        public HCurve(Vec2d start, Vec2d end)
        {
            Type = HCurveType.kLine;
            Start = start;
            End = end;
            Length = Math.Sqrt(Math.Pow(end.X - start.X, 2) + Math.Pow(end.Y - start.Y, 2));
        }

        /// <summary>An arc from start about center, turning by sweep radians (positive counter-clockwise).</summary>
        public HCurve(Vec2d start, Vec2d center, double sweep)
        {
            Type = HCurveType.kArc;
            Start = start;
            Center = center;
            Sweep = sweep;
            Radius = Math.Sqrt(Math.Pow(start.X - center.X, 2) + Math.Pow(start.Y - center.Y, 2));
            Length = Radius * Math.Abs(sweep);
            End = PointAt(Length, out _);
        }

        public HCurveType Type { get; }
        public Vec2d Start { get; }
        public Vec2d End { get; }
        public Vec2d Center { get; }
        public double Sweep { get; }
        public double Radius { get; }
        public double Length { get; }

        /// <summary>The point at a distance from the curve's start, and the unit tangent there.</summary>
        public Vec2d PointAt(double distance, out Vec2d tangent)
        {
            if (Type == HCurveType.kLine)
            {
                var t = Length == 0 ? 0 : distance / Length;
                tangent = new Vec2d { X = (End.X - Start.X) / Length, Y = (End.Y - Start.Y) / Length };
                return new Vec2d { X = Start.X + t * (End.X - Start.X), Y = Start.Y + t * (End.Y - Start.Y) };
            }
            var angle = Math.Atan2(Start.Y - Center.Y, Start.X - Center.X) + Math.Sign(Sweep) * distance / Radius;
            tangent = new Vec2d { X = -Math.Sin(angle) * Math.Sign(Sweep), Y = Math.Cos(angle) * Math.Sign(Sweep) };
            return new Vec2d { X = Center.X + Radius * Math.Cos(angle), Y = Center.Y + Radius * Math.Sin(angle) };
        }
    }
}

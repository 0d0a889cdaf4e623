// Stand-in for the native alignment engine's wrapper: the vertical alignment, a profile of points (distance, elevation) joined by grades.
using System.Collections.Generic;

namespace Gardenia.AlignmentCLR
{
    public class VAlignment
    {
        private readonly List<Vec2d> m_points;

        public VAlignment(IEnumerable<Vec2d> points)
        {
            m_points = new List<Vec2d>(points);
        }

        /// <summary>The grade holding the distance, copied into curve.</summary>
        public StatusCode GetCurveAtDistance(double distance, VCurve curve)
        {
            for (var i = 0; i + 1 < m_points.Count; i++)
            {
                if (distance >= m_points[i].X - 1e-9 && distance <= m_points[i + 1].X + 1e-9)
                {
                    curve.Start = m_points[i];
                    curve.End = m_points[i + 1];
                    return StatusCode.kSuccess;
                }
            }
            return StatusCode.kOutOfRange;
        }

        /// <summary>The elevation at a distance; false outside the profile.</summary>
        internal bool GetElevationAtDistance(double distance, out double elevation)
        {
            elevation = 0;
            var curve = new VCurve();
            if (GetCurveAtDistance(distance, curve) != StatusCode.kSuccess)
            {
                return false;
            }
            var length = curve.End.X - curve.Start.X;
            elevation = length == 0 ? curve.Start.Y : curve.Start.Y + (distance - curve.Start.X) / length * (curve.End.Y - curve.Start.Y);
            return true;
        }
    }
}

// Stand-in for the native alignment engine's wrapper: one vertical curve, a straight grade between two profile points.
namespace Gardenia.AlignmentCLR
{
    public class VCurve
    {
        public VCurve()
        {
        }

        internal Vec2d Start { get; set; } = new Vec2d();
        internal Vec2d End { get; set; } = new Vec2d();

        /// <summary>The parameter (0 at start, 1 at end) of a profile point on the grade; false when the point is off it.</summary>
        public bool GetParamAtPoint(Vec2d point, ref double param)
        {
            var length = End.X - Start.X;
            if (length <= 0)
            {
                return false;
            }
            var t = (point.X - Start.X) / length;
            if (System.Math.Abs(Start.Y + t * (End.Y - Start.Y) - point.Y) > 1e-6)
            {
                return false;
            }
            param = t;
            return true;
        }

        /// <summary>The unit tangent of the grade in the profile plane.</summary>
        public bool GetTangent(double param, Vec2d result)
        {
            var dx = End.X - Start.X;
            var dy = End.Y - Start.Y;
            var length = System.Math.Sqrt(dx * dx + dy * dy);
            if (length == 0)
            {
                return false;
            }
            result.X = dx / length;
            result.Y = dy / length;
            return true;
        }

        /// <summary>The unit normal of the grade in the profile plane: the tangent turned a quarter to the left (upwards).</summary>
        public bool GetNormal(double param, Vec2d result)
        {
            var tangent = new Vec2d();
            if (!GetTangent(param, tangent))
            {
                return false;
            }
            result.X = -tangent.Y;
            result.Y = tangent.X;
            return true;
        }
    }
}

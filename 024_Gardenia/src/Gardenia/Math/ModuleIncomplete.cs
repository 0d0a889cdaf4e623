// The native module's inline math functions that VecMatOps calls (not in the part), written from their callers.
namespace Gardenia.Math.__Gardenia_Math
{
    internal static class __Gardenia_MathModuleIncomplete
    {
        /// <summary>
        /// Gives x's fraction of the way from edge0 to edge1, clamped to 0..1. Equal edges return
        /// 0.5 rather than divide by zero. For edges 2 and 6, x=3 gives 0.25 and x=8 gives 1.5,
        /// clamped to 1.
        /// </summary>
        internal static float LinearStep0(float edge0, float edge1, float x) => (edge0 == edge1) ? 0.5f : global::Gardenia.Alx.VecMatOps_SSE.Min(global::Gardenia.Alx.VecMatOps_SSE.Max((x - edge0) / (edge1 - edge0), 0.0f), 1.0f);
        /// <summary>
        /// Comparing squares makes the test work for negative x without an absolute value. For
        /// example, x=-0.01 and eps=0.1 give 0.0001 &lt;= 0.01, which is true.
        /// </summary>
        internal static bool FuzzyZero0(float x, float eps) => x * x <= eps * eps;
        internal static bool FuzzyGE0(double d1, double d2, double eps) => !VecMatOps.FuzzyLT(d1, d2, eps);
        internal static bool FuzzyLE0(double d1, double d2, double eps) => !VecMatOps.FuzzyGT(d1, d2, eps);
    }
}

namespace Gardenia.Std.__Gardenia_Std
{
    internal static class __Gardenia_StdModuleIncomplete
    {
        internal static int _isnan(double v) => double.IsNaN(v) ? 1 : 0;
        /// <summary>
        /// Returns 0 for NaN and for either infinity, and 1 otherwise.
        /// </summary>
        internal static int _finite(double v) => double.IsNaN(v) || double.IsInfinity(v) ? 0 : 1;
    }
}

namespace Gardenia.Alx.__Gardenia_Alx
{
    internal static class __Gardenia_AlxModuleIncomplete
    {
        /// <summary>
        /// When the comparison fails, the second argument is returned. So Min0(NaN, 1) is 1, while
        /// Min0(1, NaN) is NaN; the same holds for Max0.
        /// </summary>
        internal static double Min0(double a, double b) => a < b ? a : b;
        internal static float Min0(float a, float b) => a < b ? a : b;
        internal static double Max0(double a, double b) => a > b ? a : b;
        internal static float Max0(float a, float b) => a > b ? a : b;
    }
}

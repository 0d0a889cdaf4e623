using System;

namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    ///   The data an alignment is created or updated from: the alignment as JSON and the displayed range as
    ///   distances along it.
    /// </summary>
    internal class AlignmentData
    {
        public string JSON { get; set; }
        public double DisplayedStartDistance { get; set; }
        public double DisplayedEndDistance { get; set; }

        public override bool Equals(object obj) =>
            obj is AlignmentData other && JSON == other.JSON
            && MathComparisonUtils.IsAlmostEqual(DisplayedStartDistance, other.DisplayedStartDistance)
            && MathComparisonUtils.IsAlmostEqual(DisplayedEndDistance, other.DisplayedEndDistance);

        public override int GetHashCode() => JSON?.GetHashCode() ?? 0;
    }
}

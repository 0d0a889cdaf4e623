// Stand-in for the host's API: what a dimension's graphics are generated from: the view, the dimension type and text overrides by segment.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public abstract class DimensionGeometryOptions
    {
        private readonly Dictionary<int, string> m_textOverrides = new Dictionary<int, string>();

        protected DimensionGeometryOptions(View view, DimensionType dimensionType)
        {
            View = view;
            DimensionType = dimensionType;
        }

        public View View { get; }
        public DimensionType DimensionType { get; }

        public void SetTextOverrideForSegment(string text, int segmentIndex) => m_textOverrides[segmentIndex] = text;

        public string GetTextOverrideForSegment(int segmentIndex) => m_textOverrides.TryGetValue(segmentIndex, out var text) ? text : string.Empty;
    }
}

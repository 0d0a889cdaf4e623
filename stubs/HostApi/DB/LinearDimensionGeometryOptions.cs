// Stand-in for the host's API: a linear dimension's graphics options: its reference lines and the line it is drawn on.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class LinearDimensionGeometryOptions : DimensionGeometryOptions
    {
        private LinearDimensionGeometryOptions(View view, DimensionType dimensionType) : base(view, dimensionType) { }

        public IList<Line> References { get; private set; }
        public Line DimensionLine { get; private set; }

        public static LinearDimensionGeometryOptions Create(View view, DimensionType dimensionType, IList<Line> references, Line dimensionLine) =>
            new LinearDimensionGeometryOptions(view, dimensionType) { References = new List<Line>(references), DimensionLine = dimensionLine };
    }
}

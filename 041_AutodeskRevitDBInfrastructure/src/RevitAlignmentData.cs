using System;
using System.Collections.Generic;
using System.Linq;
using Gardenia.AlignmentCLR;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    ///   An alignment's data as the document holds it. The JSON names the alignment and gives its geometry in
    ///   survey coordinates:
    ///   { "guid", "name", "description", "startStation", "scale" (feet per unit, 1 when absent),
    ///     "horizontal": [ { "line": [[x, y], [x, y]] } | { "arc": { "start": [x, y], "center": [x, y], "sweep": radians } } ],
    ///     "vertical": [[distance, elevation], ...] (none: a flat alignment at elevation 0) }.
    ///   From it come the engine's alignment, scaled to feet, and the element's shapes in the project's coordinates.
    /// </summary>
    internal class RevitAlignmentData
    {
        /// <summary>The pieces each horizontal curve's 3d shape is drawn with.</summary>
        private const int CurvePieces = 8;

        internal RevitAlignmentData(Document document, AlignmentData data)
        {
            JSON = data.JSON;
            var json = JObject.Parse(data.JSON);
            GUID = (string)json["guid"] ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The alignment data has no GUID.", nameof(data));
            Name = (string)json["name"] ?? string.Empty;
            Description = (string)json["description"] ?? string.Empty;
            DisplayedStartDistance = data.DisplayedStartDistance;
            DisplayedEndDistance = data.DisplayedEndDistance;
            InstanceTrf = Transform.Identity;

            using (var alignment = GetScaledAlignment(data.JSON))
            {
                double start = 0;
                foreach (var curve in alignment.Horizontal)
                {
                    var points = Enumerable.Range(0, CurvePieces + 1).Select(i =>
                    {
                        var point = new Vec3d();
                        alignment.GetPointAtDistance(Math.Min(start + curve.Length * i / CurvePieces, alignment.Length), point);
                        return Utilities.PointTransformedIntoRevitCoordinates(document, point);
                    }).ToList();
                    for (var i = 0; i < CurvePieces; i++)
                        TypeCurves3d.Add(Line.CreateBound(points[i], points[i + 1]));

                    var start2d = Flat(points[0]);
                    var end2d = Flat(points[CurvePieces]);
                    TypeCurves2d.Add(curve.Type == HCurveType.kArc ? Arc.Create(start2d, end2d, Flat(points[CurvePieces / 2])) : (Curve)Line.CreateBound(start2d, end2d));
                    Points3d.Add(Point.Create(points[0]));
                    Points2d.Add(Point.Create(start2d));
                    if (curve == alignment.Horizontal.Last())
                    {
                        Points3d.Add(Point.Create(points[CurvePieces]));
                        Points2d.Add(Point.Create(end2d));
                    }
                    start += curve.Length;
                }
            }
        }

        internal string GUID { get; }
        internal string Name { get; }
        internal string Description { get; }
        internal string JSON { get; }
        internal double DisplayedStartDistance { get; }
        internal double DisplayedEndDistance { get; }
        internal Transform InstanceTrf { get; }
        internal IList<GeometryObject> TypeCurves3d { get; } = new List<GeometryObject>();
        internal IList<GeometryObject> TypeCurves2d { get; } = new List<GeometryObject>();
        internal IList<GeometryObject> Points3d { get; } = new List<GeometryObject>();
        internal IList<GeometryObject> Points2d { get; } = new List<GeometryObject>();

        private static XYZ Flat(XYZ point) => new XYZ(point.X, point.Y, 0);

        /// <summary>The engine's alignment from the JSON, in feet; null when there is no JSON.</summary>
        internal static Alignment3d GetScaledAlignment(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;

            var data = JObject.Parse(json);
            var scale = (double?)data["scale"] ?? 1.0;
            Vec2d Vec(JToken token) => new Vec2d { X = (double)token[0] * scale, Y = (double)token[1] * scale };

            var horizontal = new List<HCurve>();
            foreach (var curve in data["horizontal"] ?? new JArray())
            {
                if (curve["line"] is JArray line)
                    horizontal.Add(new HCurve(Vec(line[0]), Vec(line[1])));
                else if (curve["arc"] is JObject arc)
                    horizontal.Add(new HCurve(Vec(arc["start"]), Vec(arc["center"]), (double)arc["sweep"]));
                else
                    throw new Autodesk.Revit.Exceptions.ArgumentException("Unknown horizontal curve: " + curve);
            }
            var vertical = data["vertical"] is JArray profile ? new VAlignment(profile.Select(Vec)) : null;
            return new Alignment3d(((double?)data["startStation"] ?? 0.0) * scale, horizontal, vertical);
        }

        /// <summary>
        ///   The ends of the horizontal curves between two distances: (station, distance, curve before, curve after).
        ///   The first is at the start distance and the last at the end distance; no curve lies outside them.
        /// </summary>
        internal static IList<Tuple<double, double, HCurveType, HCurveType>> GetDisplayedHorizontalCurveEndsData(Alignment3d alignment, double startDistance, double endDistance)
        {
            var ends = new List<Tuple<double, double, HCurveType, HCurveType>>();
            double distance = 0;
            for (var i = 0; i < alignment.Horizontal.Count; i++)
            {
                var curve = alignment.Horizontal[i];
                var curveEnd = distance + curve.Length;
                if (curveEnd > startDistance && distance < endDistance)
                {
                    if (ends.Count == 0)
                        ends.Add(Tuple.Create(alignment.GetStationAtDistance(startDistance), startDistance, HCurveType.kNone, curve.Type));
                    if (curveEnd < endDistance && !MathComparisonUtils.IsAlmostEqual(curveEnd, endDistance))
                        ends.Add(Tuple.Create(alignment.GetStationAtDistance(curveEnd), curveEnd, curve.Type, alignment.Horizontal[i + 1].Type));
                    else
                        ends.Add(Tuple.Create(alignment.GetStationAtDistance(endDistance), endDistance, curve.Type, HCurveType.kNone));
                }
                distance = curveEnd;
            }
            return ends;
        }
    }
}

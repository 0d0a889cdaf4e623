// Stand-in for the host CAD program: its alignment tools, which go through the alignments API assembly beside the host (part 041):
// the properties of the model's alignments (with a station, the point and directions there) and the station label set tool.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;

namespace Host
{
    public static class AlignmentJobs
    {
        private const string Namespace = "Autodesk.Revit.DB.Infrastructure.";

        private static Type ApiType(string name) =>
            Assembly.LoadFrom(Path.Combine(HostSession.AddInsFolder, "Autodesk.Revit.DB.Infrastructure.dll")).GetType(Namespace + name, true);

        private static object Get(object target, string property) => target.GetType().GetProperty(property).GetValue(target);

        private static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, args.Select(a => a.GetType()).ToArray()).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        private static string Format(XYZ point) => string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###})", point.X, point.Y, point.Z);

        /// <summary>"ALIGNMENTS" lists each alignment of the model; "ALIGNMENTS:120" adds its point, plan tangent and normal and profile tangent at station 120,
        /// and the station and point of the alignment closest to a point beside it.</summary>
        public static string Properties(HostSession session)
        {
            var document = session.ActiveUIDocument.Document;
            var alignments = ((IEnumerable)ApiType("Alignment").GetMethod("GetAlignments", new[] { typeof(Document) }).Invoke(null, new object[] { document })).Cast<object>().ToList();
            foreach (var alignment in alignments)
            {
                session.Output.WriteLine(string.Format(CultureInfo.InvariantCulture, "host: alignment {0} ({1}) {2}: stations {3:0.###} to {4:0.###}, displayed {5:0.###} to {6:0.###}",
                    Get(alignment, "Name"), Get(alignment, "Description"), Get(alignment, "GUID"), Get(alignment, "StartStation"), Get(alignment, "EndStation"),
                    Get(alignment, "DisplayedStartStation"), Get(alignment, "DisplayedEndStation")));
                var ends = ((IEnumerable)Call(alignment, "GetDisplayedHorizontalCurveEndpoints")).Cast<object>()
                    .Select(end => string.Format(CultureInfo.InvariantCulture, "{0:0.###} {1}|{2}", Get(end, "Station"), Get(end, "PreviousCurveType"), Get(end, "NextCurveType")));
                session.Output.WriteLine("host:   curve ends " + string.Join(", ", ends));
                if (session.JobArguments != null)
                {
                    var station = double.Parse(session.JobArguments, CultureInfo.InvariantCulture);
                    var point = (XYZ)Call(alignment, "GetPointAtStation", station);
                    var aside = point + new XYZ(3, 4, 0);
                    session.Output.WriteLine($"host:   at station {session.JobArguments}: point {Format(point)}, "
                        + $"plan tangent {Format((XYZ)Call(alignment, "GetHCurveTangentAtStation", station))}, normal {Format((XYZ)Call(alignment, "GetHCurveNormalAtStation", station))}, "
                        + $"profile tangent {Format((XYZ)Call(alignment, "GetVCurveTangentAtStation", station))}; "
                        + string.Format(CultureInfo.InvariantCulture, "closest to {0}: station {1:0.###}, point {2}", Format(aside), Call(alignment, "GetClosestStation", aside), Format((XYZ)Call(alignment, "GetClosestPoint", aside))));
                }
            }
            return $"{alignments.Count} alignments";
        }

        /// <summary>The alignment's point at a station, where the host places a station label of a set.</summary>
        public static XYZ PointAtStation(Element element, double station) =>
            (XYZ)Call(ApiType("Alignment").GetMethod("Get", new[] { typeof(Element) }).Invoke(null, new object[] { element }), "GetPointAtStation", station);

        /// <summary>
        /// The station label set tool on the selected alignment in the active view, in one transaction: the model's first label set type
        /// that is recommended for sets (made when it has none) and the default interval and offset.
        /// </summary>
        public static string StationLabelSet(HostSession session)
        {
            var uiDocument = session.ActiveUIDocument;
            var document = uiDocument.Document;
            var alignmentType = ApiType("Alignment");
            var element = uiDocument.Selection.GetElementIds().Select(document.GetElement)
                .FirstOrDefault(e => (bool)alignmentType.GetMethod("IsValid", new[] { typeof(Element) }).Invoke(null, new object[] { e }));
            if (element == null || uiDocument.ActiveView == null)
            {
                return "no alignment selected in a view";
            }
            var alignment = alignmentType.GetMethod("Get", new[] { typeof(Element) }).Invoke(null, new object[] { element });
            var labelType = ApiType("AlignmentStationLabel");
            using (var transaction = new Transaction(document, "Alignment Station Label Set"))
            {
                transaction.Start();
                try
                {
                    var recommended = new FilteredElementCollector(document).OfClass(typeof(SpotDimensionType))
                        .FirstOrDefault(t => (bool)labelType.GetMethod("IsRecommendedTypeForSet").Invoke(null, new object[] { t }));
                    var typeId = recommended?.Id ?? (ElementId)labelType.GetMethod("CreateRecommendedTypeForSet").Invoke(null, new object[] { document });
                    var options = Activator.CreateInstance(ApiType("AlignmentStationLabelSetOptions"));
                    options.GetType().GetProperty("TypeId").SetValue(options, typeId);
                    var labels = ((IEnumerable)labelType.GetMethod("CreateSet").Invoke(null, new[] { alignment, uiDocument.ActiveView, options })).Cast<object>().ToList();
                    transaction.Commit();
                    return string.Format(CultureInfo.InvariantCulture, "labels at {0} (type {1})", string.Join(", ", labels.Select(l => ((double)Get(l, "Station")).ToString("0.###", CultureInfo.InvariantCulture))), document.GetElement(typeId)?.Name);
                }
                catch (TargetInvocationException e)
                {
                    transaction.RollBack();
                    return $"failed: {e.InnerException.GetType().Name}: {e.InnerException.Message}";
                }
            }
        }
    }
}

// Stand-in for the host CAD program: it regenerates a free-form rebar set through the server of the rebar update service that the set
// names, as the host does when the set or its host changes ("REBAR_FREE_FORM" on the selected element; ":trim" trims and extends
// its bars instead of generating them). The set is an element of the model file with the parameters ServerId,
// its handles' constraints "Constraint.<handle tag>" (faces as "elementId:faceIndex,…"), LayoutRule, BarsNumber, Spacing, BarDiameter and BendingRadius;
// the bars the server hands back are saved in its parameter Bars and their termination normals in TerminationNormals, which a trim starts from.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.DB.Structure;

namespace Host
{
    public static class FreeFormRebarJob
    {
        public static string Regenerate(HostSession session)
        {
            var document = session.ActiveUIDocument.Document;
            if (!(session.ActiveUIDocument.Selection.GetElementIds().Select(document.GetElement).FirstOrDefault() is Element set) || set.LookupParameter("ServerId") == null)
            {
                return "no free-form rebar set selected";
            }
            string Text(string name) => set.LookupParameter(name)?.AsString() ?? Convert.ToString(set.LookupParameter(name)?.AsDouble() ?? 0, CultureInfo.InvariantCulture);
            double Number(string name) => double.Parse(Text(name), CultureInfo.InvariantCulture);
            var service = ExternalServiceRegistry.GetService(BuiltInExternalServices.RebarUpdateService);
            if (!(service?.GetServer(new Guid(Text("ServerId"))) is IRebarUpdateServer server))
            {
                return "no rebar update server " + Text("ServerId");
            }
            var updateData = new RebarUpdateCurvesData(document)
            {
                LayoutRule = (RebarLayoutRule)Enum.Parse(typeof(RebarLayoutRule), Text("LayoutRule")),
                BarsNumber = (int)Number("BarsNumber"),
                Spacing = Number("Spacing"),
                BarModelDiameter = Number("BarDiameter"),
                BendingRadius = Number("BendingRadius"),
            };
            foreach (var handle in set.GetOrderedParameters().Select(parameter => parameter.Definition.Name).Where(name => name.StartsWith("Constraint.")))
            {
                var faces = Text(handle).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(face => face.Split(':'))
                    .Select(parts => new Reference(document.GetElement(new ElementId(long.Parse(parts[0]))), int.Parse(parts[1]))).ToList();
                updateData.CustomConstraints.Add(new RebarConstraint(document, int.Parse(handle.Substring("Constraint.".Length)), faces, RebarConstraintType.FixedDistanceToHostFace, 0.0));
            }
            // The bars as they stood: the lines saved in Bars ("(x, y, z)-(x, y, z) …", bars apart by " | ").
            XYZ Point(string text) { var v = text.Trim('(', ')', ' ').Split(',').Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray(); return new XYZ(v[0], v[1], v[2]); }
            foreach (var bar in (set.LookupParameter("Bars")?.AsString() ?? "").Split(new[] { " | " }, StringSplitOptions.RemoveEmptyEntries))
            {
                updateData.BarGeometry.Add(bar.Split(new[] { ") (" }, StringSplitOptions.None).Select(line => line.Split(new[] { ")-(" }, StringSplitOptions.None))
                    .Select(ends => (Curve)Line.CreateBound(Point(ends[0]), Point(ends[1]))).ToList());
            }
            // Their termination normals as the server set them ("(x, y, z);(x, y, z)" at the start and end of a bar, bars apart by " | ").
            var normals = (set.LookupParameter("TerminationNormals")?.AsString() ?? "").Split(new[] { " | " }, StringSplitOptions.None);
            for (var bar = 0; bar < normals.Length; bar++)
            {
                var ends = normals[bar].Split(';');
                for (var end = 0; end < ends.Length; end++)
                {
                    if (ends[end].Length > 0) updateData.SetTerminationPlaneNormalForBarIdx(end, bar, Point(ends[end]));
                }
            }
            session.Output.WriteLine($"host: regenerates free-form rebar set {set.Id.Value} with {server.GetName()}");
            bool done;
            IList<IList<Curve>> bars;
            if (session.JobArguments == "trim")
            {
                var trimData = new RebarTrimExtendData(updateData);
                done = server.TrimExtendCurves(trimData);
                bars = trimData.AddedBars.ToList();
            }
            else
            {
                var curvesData = new RebarCurvesData(updateData);
                done = server.GenerateCurves(curvesData);
                bars = Enumerable.Range(0, curvesData.AddedBarCount).Select(i => (IList<Curve>)curvesData.GetAddedBarGeometry(i)).ToList();
            }
            if (!done)
            {
                return "failed: " + updateData.ErrorMessage;
            }
            var handles = new RebarHandlesData();
            server.GetCustomHandles(handles);
            var names = handles.CustomHandles.Select(tag => { var name = new RebarHandleNameData(tag); server.GetCustomHandleName(name); return name.Name; });
            using (var transaction = new Transaction(document, "Free-form rebar"))
            {
                transaction.Start();
                set.LookupParameter("Bars").Set(string.Join(" | ", bars.Select(bar => string.Join(" ", bar.Select(curve => curve.GetEndPoint(0) + "-" + curve.GetEndPoint(1))))));
                set.ParameterStore["TerminationNormals"] = string.Join(" | ", bars.Select((bar, index) => string.Join(";", new[] { 0, 1 }.Select(end => updateData.GetTerminationPlaneNormalForBarIdx(end, index)?.ToString()))));
                transaction.Commit();
            }
            return $"{bars.Count} bars: " + string.Join(" | ", bars.Select(bar => string.Join(" ", bar.Select(curve => curve.GetEndPoint(0) + "-" + curve.GetEndPoint(1)))))
                + "; handles: " + string.Join(", ", names);
        }
    }
}

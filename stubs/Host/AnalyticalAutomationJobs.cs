// Stand-in for the host CAD program: its analytical automation tools, which call the callback an add-in registered with the
// host's analytical automation (part 020): the tolerances' defaults of the physical-to-analytical tool, its run on the selected
// elements ("ANALYTICAL_AUTOMATION_PHYSICAL_TO_ANALYTICAL:inPlan,columnsAndWalls,floors,beams"), and the reference lines
// of the in-plan tool ("ANALYTICAL_AUTOMATION_IN_PLAN:tolerance"); lengths in feet.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Host
{
    internal static class AnalyticalAutomationJobs
    {
        private static IAnalyticalAutomationCallback Callback => AnalyticalAutomationClientManager.GetInstance().Callback;

        private static double[] Numbers(HostSession session) =>
            (session.JobArguments ?? string.Empty).Split(',').Where(a => a.Length > 0).Select(a => double.Parse(a, CultureInfo.InvariantCulture)).ToArray();

        private static ISet<ElementId> Selected(HostSession session) => new HashSet<ElementId>(session.ActiveUIDocument.Selection.GetElementIds());

        public static string Tolerances(HostSession session) => Callback == null ? "no analytical automation registered"
            : string.Join("; ", Callback.GetToleranceParams(session.ActiveUIDocument.Document)
                .Select(t => FormattableString.Invariant($"{t.ToleranceType} {t.Value} ({t.Min} to {t.Max})")));

        public static string PhysicalToAnalytical(HostSession session)
        {
            var t = Numbers(session);
            return Callback == null ? "no analytical automation registered"
                : Callback.RunPhysicalToAnalyticalScript(session.ActiveUIDocument.Document, Selected(session), t[0], t[1], t[2], t[3]) ? "completed" : "not completed";
        }

        public static string InPlan(HostSession session) => Callback == null ? "no analytical automation registered"
            : $"{Callback.GetComputedReferencesForInPlan(session.ActiveUIDocument.Document, Selected(session), Numbers(session)[0]).Count} reference lines";
    }
}

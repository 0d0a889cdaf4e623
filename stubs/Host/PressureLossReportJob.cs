// Stand-in for the host CAD program: its Duct and Pipe Pressure Loss Report buttons. The report's command is not in the repo:
// the host sets the report up for the selected systems of the domain (else every one of the model) and opens part 030's
// settings dialog (its assembly beside the host), as that command would.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;

namespace Host
{
    public static class PressureLossReportJob
    {
        public static string Show(HostSession session, bool pipe)
        {
            var uiDocument = session.ActiveUIDocument;
            var category = pipe ? BuiltInCategory.OST_PipingSystem : BuiltInCategory.OST_DuctSystem;
            var systems = uiDocument.Document.AllElements.OfType<MEPSystem>().Where(s => s.Category?.BuiltInCategory == category).ToList();
            var selected = systems.Where(s => uiDocument.Selection.GetElementIds().Contains(s.Id)).ToList();
            systems = selected.Count > 0 ? selected : systems;
            if (systems.Count == 0)
            {
                return pipe ? "no pipe system" : "no duct system";
            }
            session.Output.WriteLine($"host: pressure loss report of {string.Join(", ", systems.Select(s => s.Name))}");
            var assembly = Assembly.LoadFrom(Path.Combine(HostSession.AddInsFolder, "PressureLossReport.dll"));
            assembly.GetType("PressureLossReport.PressureLossReportHelper", true).GetMethod("initialize").Invoke(null, new object[] { pipe, systems });
            var dialog = assembly.GetType("PressureLossReport.ReportSettingsDialog", true)
                .GetConstructor(new[] { typeof(IntPtr) }).Invoke(new object[] { session.UIApplication.MainWindowHandle });
            return $"dialog closed: {dialog.GetType().GetMethod("ShowDialog").Invoke(dialog, null)}";
        }
    }
}

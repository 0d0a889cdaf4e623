// Stand-in for the host CAD program: its Macro Manager button. The host opens the Macro Manager (part 039's assembly,
// beside the host) on the application's macro modules: it prints the macros' status and the modules' tree, then shows the dialog.
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Host
{
    public static class MacroManagerJob
    {
        /// <summary>The stand-in host's add-in id of its Macro Manager.</summary>
        private static readonly System.Guid MacroManagerId = new System.Guid("5a0c3f9e-0390-4b7e-9a39-0390c0de0039");

        public static string Show(HostSession session)
        {
            var assembly = Assembly.LoadFrom(Path.Combine(HostSession.AddInsFolder, "Autodesk.Revit.Addin.MacroManagerUI.dll"));
            // The manager's analytics go out under the host's id for it, as the host sets its application when it opens the manager.
            var active = session.UIControlledApplication.ActiveAddInId;
            session.UIControlledApplication.ActiveAddInId = new AddInId(MacroManagerId);
            var analytics = assembly.GetType("Autodesk.Revit.Addin.MacroManagerUI.Analytic.MacroManagerAnalytics", true);
            var instance = analytics.GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            analytics.GetMethod("setApplication", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(instance, new object[] { session.UIControlledApplication });
            session.UIControlledApplication.ActiveAddInId = active;
            var viewModel = assembly.GetType("Autodesk.Revit.Addin.MacroManagerUI.ViewModel.MacroManagerViewModel", true)
                .GetConstructor(new[] { typeof(UIApplication) }).Invoke(new object[] { session.UIApplication });
            session.Output.WriteLine($"host: macro manager: {Property(viewModel, "MacrosStatus")}");
            foreach (var module in (IEnumerable)Property(viewModel, "MacroModuleViewModels"))
            {
                var macros = ((IEnumerable)Property(module, "Children")).Cast<object>().Select(macro => Property(macro, "Text"));
                session.Output.WriteLine($"  module {Property(module, "Text")}: built {Property(module, "IsBuildSucceeded")}, macros: {string.Join(", ", macros)}");
            }
            var dialog = assembly.GetType("Autodesk.Revit.Addin.MacroManagerUI.Dialog.MacroManagerDialog", true).GetConstructor(System.Type.EmptyTypes).Invoke(null);
            dialog.GetType().GetProperty("DataContext").SetValue(dialog, viewModel);
            return $"dialog closed: {dialog.GetType().GetMethod("ShowDialog").Invoke(dialog, null)}";
        }

        private static object Property(object item, string name) => item.GetType().GetProperty(name).GetValue(item);
    }
}

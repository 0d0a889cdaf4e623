// Stand-in for the outside exporter library: the exporter's settings window, shown as a task dialog of the direct link's settings.
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DatasmithRevitExporter;

namespace Autodesk.DatasmithRevitExporter
{
    public static class DatasmithShowSettingsRevitCommand
    {
        public static Result ExecuteFunc(UIApplication application, ref string message, ElementSet elements)
        {
            FDirectLink link = FDocument.ActiveDocument?.ActiveDirectLinkInstance;
            message = $"Synced view: {link?.SyncView.Name ?? "none"}\nAuto sync: {link?.bAutoSync ?? false}\nScene folder: {Environment.GetEnvironmentVariable("DATASMITH_DIRECTLINK_CACHE") ?? "temporary folder"}";
            TaskDialog.Show("Settings", message);
            return Result.Succeeded;
        }
    }
}

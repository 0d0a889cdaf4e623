// Stand-in for the outside exporter library: syncs the active direct link and starts the installed visualisation program on it.
using System.Diagnostics;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DatasmithRevitExporter;

namespace Autodesk.DatasmithRevitExporter
{
    public static class DatasmithOpenInTwinmotionCommand
    {
        /// <summary>The version to start, which the add-in caches here.</summary>
        public static TMVersion TMVersion { get; set; }

        public static Result ExecuteFunc(UIApplication application, ref string message, ElementSet elements)
        {
            FDirectLink link = FDocument.ActiveDocument?.ActiveDirectLinkInstance;
            if (link == null || TMVersion == null)
            {
                message = "No direct link or no installed version.";
                return Result.Failed;
            }
            link.Sync();
            using (Process process = Process.Start(new ProcessStartInfo(TMVersion.ExePath, "\"" + link.ScenePath + "\"") { UseShellExecute = false }))
            {
                message = $"Started {TMVersion.Product} {TMVersion.Version} on {link.ScenePath}";
            }
            DatasmithRevitApplication.Messages.Add(message);
            return Result.Succeeded;
        }
    }
}

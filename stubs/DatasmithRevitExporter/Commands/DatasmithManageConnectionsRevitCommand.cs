// Stand-in for the outside exporter library: the Connections window of the direct link, shown as a task dialog listing the links.
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DatasmithRevitExporter;

namespace Autodesk.DatasmithRevitExporter
{
    public static class DatasmithManageConnectionsRevitCommand
    {
        public static Result ExecuteFunc(UIApplication application, ref string message, ElementSet elements)
        {
            FDocument document = FDocument.ActiveDocument;
            message = string.Join("\n", document.DirectLinkInstances.Select(link =>
                $"{link.SyncView.Name}{(link == document.ActiveDirectLinkInstance ? " (active)" : "")}{(link.bAutoSync ? " auto sync" : "")} -> {link.ScenePath}"));
            TaskDialog.Show("Direct Link Connections", message);
            return Result.Succeeded;
        }
    }
}

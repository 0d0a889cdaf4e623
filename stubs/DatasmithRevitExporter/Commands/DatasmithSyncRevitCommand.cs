// Stand-in for the outside exporter library: the Synchronize button of the direct link; it writes the active link's scene.
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DatasmithRevitExporter;

namespace Autodesk.DatasmithRevitExporter
{
    public static class DatasmithSyncRevitCommand
    {
        public static Result ExecuteFunc(UIApplication application, ref string message, ElementSet elements)
        {
            FDirectLink link = FDocument.ActiveDocument?.ActiveDirectLinkInstance;
            if (link == null)
            {
                message = "No direct link.";
                return Result.Failed;
            }
            message = link.Sync() ? "Synced to " + link.ScenePath : "Nothing changed since the last sync.";
            return Result.Succeeded;
        }
    }
}

// Stand-in for the outside exporter library: the Auto Sync toggle of the direct link; turning it on syncs at once, then on idle.
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DatasmithRevitExporter;

namespace Autodesk.DatasmithRevitExporter
{
    public static class DatasmithAutoSyncRevitCommand
    {
        public static Result ExecuteFunc(UIApplication application, ref string message, ElementSet elements)
        {
            FDirectLink link = FDocument.ActiveDocument?.ActiveDirectLinkInstance;
            if (link == null)
            {
                message = "No direct link.";
                return Result.Failed;
            }
            link.bAutoSync = !link.bAutoSync;
            if (link.bAutoSync)
            {
                link.Sync();
            }
            message = "Auto sync " + (link.bAutoSync ? "on" : "off");
            return Result.Succeeded;
        }
    }
}

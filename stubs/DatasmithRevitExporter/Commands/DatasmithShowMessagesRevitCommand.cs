// Stand-in for the outside exporter library: the exporter's messages window, shown as a task dialog.
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DatasmithRevitExporter;

namespace Autodesk.DatasmithRevitExporter
{
    public static class DatasmithShowMessagesRevitCommand
    {
        public static Result ExecuteFunc(UIApplication application, ref string message, ElementSet elements)
        {
            message = string.Join("\n", DatasmithRevitApplication.Messages);
            TaskDialog.Show("Messages", message);
            return Result.Succeeded;
        }
    }
}

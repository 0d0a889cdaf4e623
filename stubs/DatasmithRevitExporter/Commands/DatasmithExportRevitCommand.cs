// Stand-in for the outside exporter library: exports the active 3D view to a scene file beside the model (else in the temporary
// folder), where the real one asks for the file name.
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DatasmithFacadeCSharp;
using DatasmithRevitExporter;

namespace Autodesk.DatasmithRevitExporter
{
    public static class DatasmithExportRevitCommand
    {
        public static Result ExecuteFunc(UIApplication application, ref string message, ElementSet elements)
        {
            Document document = application.ActiveUIDocument.Document;
            if (!(application.ActiveUIDocument.ActiveGraphicalView is View3D view))
            {
                message = "Not in a 3D view.";
                return Result.Failed;
            }
            string folder = string.IsNullOrEmpty(document.PathName) ? Path.GetTempPath() : Path.GetDirectoryName(document.PathName);
            string file = Path.Combine(folder, $"{document.Title}_{view.Name}.udatasmith".Replace(' ', '_'));
            FDatasmithFacadeScene scene = FDatasmithFacadeScene.FromView(document, view);
            File.WriteAllText(file, scene.ToXml());
            DatasmithRevitApplication.Messages.Add($"Exported {scene.ActorCount} elements to {file}.");
            message = "Exported to " + file;
            return Result.Succeeded;
        }
    }
}

// Stand-in for the host's API: the host's IFC exporter, in its plainest form: a STEP physical file naming each element of the
// document (or of the filter view's elements) as a building element proxy with its category, and the export's settings in its header.
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB.IFC
{
    internal static class IfcWriter
    {
        public static bool Write(Document document, string path, IFCExportOptions options)
        {
            var schema = options.FileVersion == IFCVersion.IFC4 ? "IFC4" : options.FileVersion == IFCVersion.IFC4x3 ? "IFC4X3" : "IFC2X3";
            var lines = new[]
            {
                "ISO-10303-21;",
                "HEADER;",
                $"FILE_DESCRIPTION(('ViewDefinition [{options.FileVersion}, SpaceBoundary{options.SpaceBoundaryLevel}{(options.ExportBaseQuantities ? ", QuantityTakeOff" : string.Empty)}]'" +
                string.Concat(options.Options.OrderBy(o => o.Key).Select(o => $",'Option [{o.Key}: {Escape(o.Value)}]'")) + "),'2;1');",
                $"FILE_NAME('{Escape(Path.GetFileName(path))}','',(''),(''),'','','');",
                $"FILE_SCHEMA(('{schema}'));",
                "ENDSEC;",
                "DATA;",
                $"#1=IFCPROJECT('{document.Title}',$,'{Escape(document.Title)}',$,$,$,$,$,$);",
            }.Concat(document.AllElements.Select((element, index) =>
                $"#{index + 2}=IFCBUILDINGELEMENTPROXY('{element.Id}',$,'{Escape(element.Name)}','{Escape(element.Category?.Name ?? string.Empty)}',$,$,$,'{element.Id}',$);"))
            .Concat(new[] { "ENDSEC;", "END-ISO-10303-21;" });
            File.WriteAllLines(path, lines);
            return true;
        }

        private static string Escape(string text) => (text ?? string.Empty).Replace("'", "''");
    }
}

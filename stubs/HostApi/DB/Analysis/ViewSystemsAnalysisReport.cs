// Stand-in for the host's API: the report view of a systems analysis. A request exports the energy model as gbXML into the
// output folder and keeps its workflow and weather file as parameters of the view; the simulation engine that the host then
// runs on them is not rebuilt, so the analysis stays pending and the report has no content.
using System.IO;

namespace Autodesk.Revit.DB.Analysis
{
    public class ViewSystemsAnalysisReport : View
    {
        public ViewSystemsAnalysisReport(Document document) : base(document)
        {
        }

        public static ViewSystemsAnalysisReport Create(Document document, string name)
        {
            if (!document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Creating a report view needs an open transaction.");
            }
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A report needs a name.");
            }
            var view = new ViewSystemsAnalysisReport(document) { Name = name };
            document.AddElement(view);
            return view;
        }

        public void RequestSystemsAnalysis(SystemsAnalysisOptions options)
        {
            if (string.IsNullOrEmpty(options.OutputFolder))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The analysis needs an output folder.");
            }
            Directory.CreateDirectory(options.OutputFolder);
            Document.Export(options.OutputFolder, Name + ".xml", new GBXMLExportOptions { ForceGbXMLExport = options.ForceGbXMLExport });
            ParameterStore["WorkflowFile"] = options.WorkflowFile;
            ParameterStore["WeatherFile"] = options.WeatherFile;
            ParameterStore["OutputFolder"] = options.OutputFolder;
            ParameterStore["Status"] = "Pending";
        }

        public bool IsAnalysisCompleted() => LookupParameter("Status")?.AsString() == "Completed";

        public string GetReportContent() => LookupParameter("ReportContent")?.AsString() ?? string.Empty;

        public static void CancelSystemsAnalysis(Document document, ElementId viewId)
        {
            if (document.GetElement(viewId) is ViewSystemsAnalysisReport view)
            {
                view.ParameterStore["Status"] = "Cancelled";
            }
        }
    }
}

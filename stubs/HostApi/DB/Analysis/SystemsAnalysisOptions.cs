// Stand-in for the host's API: what a systems analysis runs with.
namespace Autodesk.Revit.DB.Analysis
{
    public class SystemsAnalysisOptions
    {
        public string WeatherFile { get; set; }
        public string WorkflowFile { get; set; }
        public string OutputFolder { get; set; }
        public ForceGbxmlExportMode ForceGbXMLExport { get; set; } = ForceGbxmlExportMode.ExistingAnalysis;
    }
}

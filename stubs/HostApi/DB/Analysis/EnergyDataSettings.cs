// Stand-in for the host's API: the document's energy settings; its values are its parameters (a model file without one gets
// the defaults: building elements, the last phase, the reports folder under the temporary folder).
using System;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyDataSettings : Element
    {
        public EnergyDataSettings(Document document) : base(document)
        {
        }

        public static EnergyDataSettings GetFromDocument(Document document) =>
            new FilteredElementCollector(document).OfClass(typeof(EnergyDataSettings)).Cast<EnergyDataSettings>().FirstOrDefault() ?? new EnergyDataSettings(document);

        public AnalysisMode AnalysisType => (AnalysisMode)Enum.Parse(typeof(AnalysisMode), LookupParameter(nameof(AnalysisType))?.AsString() ?? nameof(AnalysisMode.BuildingElements));

        public ElementId ProjectPhase => LookupParameter(nameof(ProjectPhase))?.AsElementId()
            ?? new FilteredElementCollector(Document).OfClass(typeof(Phase)).Cast<Phase>().OrderBy(p => p.SequenceNumber).LastOrDefault()?.Id ?? ElementId.InvalidElementId;

        /// <summary>The reports folder with its environment variables expanded.</summary>
        public string GetReportsFolderParsed() =>
            Environment.ExpandEnvironmentVariables(LookupParameter("ReportsFolder")?.AsString() ?? Path.Combine(Path.GetTempPath(), "Reports"));
    }
}

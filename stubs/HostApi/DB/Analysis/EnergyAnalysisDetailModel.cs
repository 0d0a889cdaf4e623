// Stand-in for the host's API: the energy analysis model of a document. The host's analysis of the building (its analytical
// spaces, surfaces and openings) can't be had: they are elements of the model file, and the model gathers those of its document.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyAnalysisDetailModel : Element
    {
        public EnergyAnalysisDetailModel(Document document) : base(document)
        {
        }

        public static EnergyAnalysisDetailModel GetMainEnergyAnalysisDetailModel(Document document) =>
            new FilteredElementCollector(document).OfClass(typeof(EnergyAnalysisDetailModel)).Cast<EnergyAnalysisDetailModel>().FirstOrDefault();

        /// <summary>Creates the document's energy analysis model in the open transaction, in place of the one it had.</summary>
        public static EnergyAnalysisDetailModel Create(Document document, EnergyAnalysisDetailModelOptions options)
        {
            if (!document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Creating the energy analysis model needs an open transaction.");
            }
            foreach (var old in new FilteredElementCollector(document).OfClass(typeof(EnergyAnalysisDetailModel)).ToElementIds())
            {
                document.Delete(old);
            }
            var model = new EnergyAnalysisDetailModel(document) { Name = "Energy Analysis Model" };
            model.ParameterStore[nameof(EnergyModelType)] = options.EnergyModelType.ToString();
            document.AddElement(model);
            return model;
        }

        public IList<EnergyAnalysisSpace> GetAnalyticalSpaces() => new FilteredElementCollector(Document).OfClass(typeof(EnergyAnalysisSpace)).Cast<EnergyAnalysisSpace>().ToList();

        public IList<EnergyAnalysisSurface> GetAnalyticalSurfaces() => new FilteredElementCollector(Document).OfClass(typeof(EnergyAnalysisSurface)).Cast<EnergyAnalysisSurface>().ToList();

        public IList<EnergyAnalysisOpening> GetAnalyticalOpenings() => new FilteredElementCollector(Document).OfClass(typeof(EnergyAnalysisOpening)).Cast<EnergyAnalysisOpening>().ToList();
    }
}

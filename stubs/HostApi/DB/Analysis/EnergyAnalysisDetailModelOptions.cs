// Stand-in for the host's API: the options of a new energy analysis model.
namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyAnalysisDetailModelOptions
    {
        public EnergyModelType EnergyModelType { get; set; } = EnergyModelType.SpacesAndZones;
    }
}

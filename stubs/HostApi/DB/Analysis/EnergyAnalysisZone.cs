// Stand-in for the host's API: a zone of the energy analysis model, which spaces point to.
namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyAnalysisZone : Element
    {
        public EnergyAnalysisZone(Document document) : base(document)
        {
        }
    }
}

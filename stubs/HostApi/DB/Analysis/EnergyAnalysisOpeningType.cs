// Stand-in for the host's API: the kind of an analytical opening.
namespace Autodesk.Revit.DB.Analysis
{
    public enum EnergyAnalysisOpeningType
    {
        Window,
        Door,
        Skylight,
        Air,
    }
}

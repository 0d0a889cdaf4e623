// Stand-in for the host's API: what the energy analysis is run on.
namespace Autodesk.Revit.DB.Analysis
{
    public enum AnalysisMode
    {
        BuildingElements,
        RoomsOrSpaces,
    }
}

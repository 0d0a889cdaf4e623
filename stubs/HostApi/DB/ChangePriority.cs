// Stand-in for the host's API: the group an updater runs in.
namespace Autodesk.Revit.DB
{
    public enum ChangePriority
    {
        GridsLevelsReferencePlanes,
        FloorsRoofsStructuralWalls,
        DoorsOpeningsWindows,
        FreeStandingComponents,
        Structure,
        MEPAccessoriesFittingsSegmentsWires,
        MEPFixtures,
        MEPSystems,
        RoomsSpacesZones,
        Views,
        Annotations,
    }
}

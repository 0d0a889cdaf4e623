// Stand-in for the host's API: the kind of an analytical surface.
namespace Autodesk.Revit.DB.Analysis
{
    public enum EnergyAnalysisSurfaceType
    {
        Roof,
        ExteriorWall,
        InteriorWall,
        Floor,
        Shading,
        Air,
    }
}

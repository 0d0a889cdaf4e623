// Stand-in for the host's API: the gbXML type of an analytical surface.
namespace Autodesk.Revit.DB.Analysis
{
    public enum gbXMLSurfaceType
    {
        InteriorWall,
        ExteriorWall,
        Roof,
        Ceiling,
        UndergroundWall,
        UndergroundSlab,
        UndergroundCeiling,
        SlabOnGrade,
        Shade,
        ShadingSurface,
        Air,
    }
}

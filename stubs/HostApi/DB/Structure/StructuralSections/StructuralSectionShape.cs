// Stand-in for the host's API: the shapes of structural sections (the members that the parts name).
namespace Autodesk.Revit.DB.Structure.StructuralSections
{
    public enum StructuralSectionShape
    {
        Undefined = -1,
        Other = 0,
        Any,
        Unknown,
        WideFlangeTaperWeb,
        MShapes,
        SShapes,
        HP,
        WTShapes,
        Channel,
        MiscChannels,
        ChannelParallelFlange,
        Angle,
        Pipe,
        HSSRectangularHollowSection,
        HSSRoundHollowSection,
        HSSPipeHollowSection,
        TappingBoltSStructural,
    }
}

// Stand-in for the host's API: the host's own categories (the names that parts ask for).
namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Sheets = -2000100,
        OST_TitleBlocks,
        OST_Views,
        OST_Walls,
        OST_Doors,
        OST_Windows,
        OST_GenericModel,
        OST_TextNotes,
        OST_ElectricalAnalyticalNodes,
        OST_ElectricalCircuits,
        OST_Lines,
        OST_Rebar,
        OST_Splices,
        OST_Cranks,
        OST_Coupler,
        OST_FabricReinforcement,
    }
}

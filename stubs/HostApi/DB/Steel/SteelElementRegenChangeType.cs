// Stand-in for the host's API: SteelElementRegenChangeType, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Steel
{
    public enum SteelElementRegenChangeType
    {
        DA_Update,
        SteelElement,
        NameAndParameters,
        ParamChanged,
        GeomChanged,
        ScheduleGeometryChanged,
        StructuralGeometryChanged,
        Graphics,
        ConnectionChanged,
    }
}

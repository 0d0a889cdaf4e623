// Stand-in for the host's API: where a numbering parameter's value comes from.
namespace Autodesk.Revit.DB
{
    public enum NumberingParameterType
    {
        Native,
        Instance,
        Builtin,
        Text,
        Analytical,
        FromRoom,
        ToRoom,
        Room,
        MemberForces,
        Physical,
        StructuralSection,
        StructuralMaterial,
    }
}

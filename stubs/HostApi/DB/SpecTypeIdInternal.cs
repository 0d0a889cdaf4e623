// Stand-in for the host's API: the data types of parameters that only the host's own add-ins make.
namespace Autodesk.Revit.DB
{
    public static class SpecTypeIdInternal
    {
        public static ForgeTypeId ExternalButton { get; } = new ForgeTypeId("spec:externalButton");
    }
}

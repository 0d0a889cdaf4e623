// Stand-in for the host's API: the specs (kinds of value) that parts name.
namespace Autodesk.Revit.DB
{
    public static class SpecTypeId
    {
        public static ForgeTypeId Length { get; } = new ForgeTypeId("spec:length");
        public static ForgeTypeId Number { get; } = new ForgeTypeId("spec:number");
        public static ForgeTypeId ReinforcementLength { get; } = new ForgeTypeId("spec:reinforcementLength");
        public static ForgeTypeId BarDiameter { get; } = new ForgeTypeId("spec:barDiameter");
    }
}

// Stand-in for the host's API: the specs (kinds of value) that parts name.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// TypeId strings here are short local ones, unlike the host's versioned schema identifiers, so
    /// code parsing or comparing the text sees other values.
    /// </summary>
    public static class SpecTypeId
    {
        public static ForgeTypeId Length { get; } = new ForgeTypeId("spec:length");
        public static ForgeTypeId Number { get; } = new ForgeTypeId("spec:number");
        public static ForgeTypeId Stationing { get; } = new ForgeTypeId("spec:stationing");
        public static ForgeTypeId ReinforcementLength { get; } = new ForgeTypeId("spec:reinforcementLength");
        public static ForgeTypeId BarDiameter { get; } = new ForgeTypeId("spec:barDiameter");
        public static ForgeTypeId Force { get; } = new ForgeTypeId("spec:force");
        public static ForgeTypeId Moment { get; } = new ForgeTypeId("spec:moment");
        public static ForgeTypeId WireDiameter { get; } = new ForgeTypeId("spec:wireDiameter");
        public static ForgeTypeId Angle { get; } = new ForgeTypeId("spec:angle");
        public static ForgeTypeId Area { get; } = new ForgeTypeId("spec:area");
        public static ForgeTypeId Custom { get; } = new ForgeTypeId("spec:custom");
        public static ForgeTypeId MomentOfInertia { get; } = new ForgeTypeId("spec:momentOfInertia");
        public static ForgeTypeId SectionModulus { get; } = new ForgeTypeId("spec:sectionModulus");
        public static ForgeTypeId Stress { get; } = new ForgeTypeId("spec:stress");
        public static ForgeTypeId Volume { get; } = new ForgeTypeId("spec:volume");
        public static ForgeTypeId Weight { get; } = new ForgeTypeId("spec:weight");
        public static ForgeTypeId WeightPerUnitLength { get; } = new ForgeTypeId("spec:weightPerUnitLength");
    }
}

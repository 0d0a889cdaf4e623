// Stand-in for the host's API: the units that parts name, each with its size in internal units (feet) and its symbol.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public static class UnitTypeId
    {
        public static ForgeTypeId General { get; } = new ForgeTypeId("unit:general");
        public static ForgeTypeId Feet { get; } = new ForgeTypeId("unit:feet");
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("unit:meters");
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("unit:millimeters");
        public static ForgeTypeId Inches { get; } = new ForgeTypeId("unit:inches");
        public static ForgeTypeId Kilonewtons { get; } = new ForgeTypeId("unit:kilonewtons");
        public static ForgeTypeId KilonewtonMeters { get; } = new ForgeTypeId("unit:kilonewtonMeters");

        /// <summary>Stand-in plumbing: how many of the unit make one internal unit, and the unit's symbol.</summary>
        internal static readonly Dictionary<ForgeTypeId, (double PerInternalUnit, string Symbol)> Table = new Dictionary<ForgeTypeId, (double, string)>
        {
            [General] = (1.0, string.Empty),
            [Feet] = (1.0, "ft"),
            [Meters] = (0.3048, "m"),
            [Millimeters] = (304.8, "mm"),
            [Inches] = (12.0, "\""),
            // Force and moment are kept in kg·ft/s² and kg·ft²/s².
            [Kilonewtons] = (0.0003048, "kN"),
            [KilonewtonMeters] = (0.09290304 / 1000, "kN-m"),
        };
        public static ForgeTypeId Newtons { get; } = new ForgeTypeId("unit:newtons");
        public static ForgeTypeId NewtonMeters { get; } = new ForgeTypeId("unit:newtonMeters");
        public static ForgeTypeId NewtonsPerSquareMillimeter { get; } = new ForgeTypeId("unit:newtonsPerSquareMillimeter");
        public static ForgeTypeId KilogramsPerCubicMeter { get; } = new ForgeTypeId("unit:kilogramsPerCubicMeter");
    }
}

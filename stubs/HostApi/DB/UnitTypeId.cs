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

        public static ForgeTypeId Acres { get; } = new ForgeTypeId("unit:acres");
        public static ForgeTypeId Bars { get; } = new ForgeTypeId("unit:bars");
        public static ForgeTypeId Centimeters { get; } = new ForgeTypeId("unit:centimeters");
        public static ForgeTypeId CentimetersToTheFourthPower { get; } = new ForgeTypeId("unit:centimetersToTheFourthPower");
        public static ForgeTypeId CubicCentimeters { get; } = new ForgeTypeId("unit:cubicCentimeters");
        public static ForgeTypeId CubicFeet { get; } = new ForgeTypeId("unit:cubicFeet");
        public static ForgeTypeId CubicInches { get; } = new ForgeTypeId("unit:cubicInches");
        public static ForgeTypeId CubicMeters { get; } = new ForgeTypeId("unit:cubicMeters");
        public static ForgeTypeId CubicMillimeters { get; } = new ForgeTypeId("unit:cubicMillimeters");
        public static ForgeTypeId CubicYards { get; } = new ForgeTypeId("unit:cubicYards");
        public static ForgeTypeId Decimeters { get; } = new ForgeTypeId("unit:decimeters");
        public static ForgeTypeId Degrees { get; } = new ForgeTypeId("unit:degrees");
        public static ForgeTypeId DegreesMinutes { get; } = new ForgeTypeId("unit:degreesMinutes");
        public static ForgeTypeId DekanewtonMeters { get; } = new ForgeTypeId("unit:dekanewtonMeters");
        public static ForgeTypeId Dekanewtons { get; } = new ForgeTypeId("unit:dekanewtons");
        public static ForgeTypeId DekanewtonsPerMeter { get; } = new ForgeTypeId("unit:dekanewtonsPerMeter");
        public static ForgeTypeId DekanewtonsPerSquareMeter { get; } = new ForgeTypeId("unit:dekanewtonsPerSquareMeter");
        public static ForgeTypeId FeetFractionalInches { get; } = new ForgeTypeId("unit:feetFractionalInches");
        public static ForgeTypeId FeetToTheFourthPower { get; } = new ForgeTypeId("unit:feetToTheFourthPower");
        public static ForgeTypeId FractionalInches { get; } = new ForgeTypeId("unit:fractionalInches");
        public static ForgeTypeId Gradians { get; } = new ForgeTypeId("unit:gradians");
        public static ForgeTypeId Hectares { get; } = new ForgeTypeId("unit:hectares");
        public static ForgeTypeId InchesToTheFourthPower { get; } = new ForgeTypeId("unit:inchesToTheFourthPower");
        public static ForgeTypeId KilogramForceMeters { get; } = new ForgeTypeId("unit:kilogramForceMeters");
        public static ForgeTypeId Kilograms { get; } = new ForgeTypeId("unit:kilograms");
        public static ForgeTypeId KilogramsForce { get; } = new ForgeTypeId("unit:kilogramsForce");
        public static ForgeTypeId KilogramsForcePerMeter { get; } = new ForgeTypeId("unit:kilogramsForcePerMeter");
        public static ForgeTypeId KilogramsForcePerSquareMeter { get; } = new ForgeTypeId("unit:kilogramsForcePerSquareMeter");
        public static ForgeTypeId KilogramsPerMeter { get; } = new ForgeTypeId("unit:kilogramsPerMeter");
        public static ForgeTypeId KilonewtonsPerSquareCentimeter { get; } = new ForgeTypeId("unit:kilonewtonsPerSquareCentimeter");
        public static ForgeTypeId KilonewtonsPerSquareMeter { get; } = new ForgeTypeId("unit:kilonewtonsPerSquareMeter");
        public static ForgeTypeId KilonewtonsPerSquareMillimeter { get; } = new ForgeTypeId("unit:kilonewtonsPerSquareMillimeter");
        public static ForgeTypeId KipFeet { get; } = new ForgeTypeId("unit:kipFeet");
        public static ForgeTypeId Kips { get; } = new ForgeTypeId("unit:kips");
        public static ForgeTypeId KipsPerSquareFoot { get; } = new ForgeTypeId("unit:kipsPerSquareFoot");
        public static ForgeTypeId KipsPerSquareInch { get; } = new ForgeTypeId("unit:kipsPerSquareInch");
        public static ForgeTypeId Liters { get; } = new ForgeTypeId("unit:liters");
        public static ForgeTypeId MeganewtonMeters { get; } = new ForgeTypeId("unit:meganewtonMeters");
        public static ForgeTypeId Meganewtons { get; } = new ForgeTypeId("unit:meganewtons");
        public static ForgeTypeId Megapascals { get; } = new ForgeTypeId("unit:megapascals");
        public static ForgeTypeId MetersCentimeters { get; } = new ForgeTypeId("unit:metersCentimeters");
        public static ForgeTypeId MetersToTheFourthPower { get; } = new ForgeTypeId("unit:metersToTheFourthPower");
        public static ForgeTypeId MillimetersToTheFourthPower { get; } = new ForgeTypeId("unit:millimetersToTheFourthPower");
        public static ForgeTypeId NewtonsPerSquareMeter { get; } = new ForgeTypeId("unit:newtonsPerSquareMeter");
        public static ForgeTypeId Pascals { get; } = new ForgeTypeId("unit:pascals");
        public static ForgeTypeId PoundForceFeet { get; } = new ForgeTypeId("unit:poundForceFeet");
        public static ForgeTypeId PoundsForce { get; } = new ForgeTypeId("unit:poundsForce");
        public static ForgeTypeId Radians { get; } = new ForgeTypeId("unit:radians");
        public static ForgeTypeId SquareCentimeters { get; } = new ForgeTypeId("unit:squareCentimeters");
        public static ForgeTypeId SquareFeet { get; } = new ForgeTypeId("unit:squareFeet");
        public static ForgeTypeId SquareInches { get; } = new ForgeTypeId("unit:squareInches");
        public static ForgeTypeId SquareMeters { get; } = new ForgeTypeId("unit:squareMeters");
        public static ForgeTypeId SquareMillimeters { get; } = new ForgeTypeId("unit:squareMillimeters");
        public static ForgeTypeId TonneForceMeters { get; } = new ForgeTypeId("unit:tonneForceMeters");
        public static ForgeTypeId TonnesForce { get; } = new ForgeTypeId("unit:tonnesForce");
        public static ForgeTypeId TonnesForcePerMeter { get; } = new ForgeTypeId("unit:tonnesForcePerMeter");
        public static ForgeTypeId TonnesForcePerSquareMeter { get; } = new ForgeTypeId("unit:tonnesForcePerSquareMeter");
        public static ForgeTypeId UsGallons { get; } = new ForgeTypeId("unit:usGallons");

        /// <summary>Stand-in plumbing: how many of the unit make one internal unit, and the unit's symbol.</summary>
        internal static readonly Dictionary<ForgeTypeId, (double PerInternalUnit, string Symbol)> Table = new Dictionary<ForgeTypeId, (double, string)>
        {
            // Only the units in this table can be converted or formatted in this stub: any other,
            // such as Centimeters or Newtons, makes the lookups in UnitUtils and UnitFormatUtils
            // throw KeyNotFoundException, while the host converts every unit of a measurable spec.
            [General] = (1.0, string.Empty),
            [Feet] = (1.0, "ft"),
            [Meters] = (0.3048, "m"),
            [Millimeters] = (304.8, "mm"),
            [Inches] = (12.0, "\""),
            // Force and moment are kept in kg·ft/s² and kg·ft²/s².
            [Kilonewtons] = (0.0003048, "kN"),
            [KilonewtonMeters] = (0.09290304 / 1000, "kN-m"),
            // Angles are kept in radians, mass in kg, stress in kg/(ft·s²).
            [Degrees] = (180.0 / System.Math.PI, "°"),
            [Radians] = (1.0, "rad"),
            [Kilograms] = (1.0, "kg"),
            [SquareMillimeters] = (92903.04, "mm²"),
            [CubicMillimeters] = (28316846.592, "mm³"),
            [KilogramsPerMeter] = (1 / 0.3048, "kg/m"),
            [KilonewtonsPerSquareMillimeter] = (0.3048 / 92903.04 / 1000, "kN/mm²"),
            [MillimetersToTheFourthPower] = (8630974841.1361, "mm⁴"),
        };
        public static ForgeTypeId Newtons { get; } = new ForgeTypeId("unit:newtons");
        public static ForgeTypeId NewtonMeters { get; } = new ForgeTypeId("unit:newtonMeters");
        public static ForgeTypeId NewtonsPerSquareMillimeter { get; } = new ForgeTypeId("unit:newtonsPerSquareMillimeter");
        public static ForgeTypeId KilogramsPerCubicMeter { get; } = new ForgeTypeId("unit:kilogramsPerCubicMeter");
    }
}

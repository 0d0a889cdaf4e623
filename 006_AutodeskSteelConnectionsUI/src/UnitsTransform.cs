/*
 * Translates a Revit document's display-unit settings into an Advance Steel UnitsSet, so each
 * Advance Steel unit category gets a unit, representation and precision that follow the Revit
 * project where a match exists. FillUnits first loads static lookup tables keyed by Revit unit
 * type ids. GetUnitsSet then walks a fixed list of ten categories, seeds each with hard-coded
 * defaults, and passes it to GetASUnit, which overwrites the unit, representation and precision
 * wherever the tables hold a match for that spec's Revit format options. Clear empties every table
 * so FillUnits can run again. The tables are static and shared by every caller, so FillUnits must
 * run before GetUnitsSet and must not run twice without Clear in between.
 */
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.AdvanceSteel.DotNetRoots.Units;
using System;
using System.Collections.Generic;

namespace Autodesk.SteelConnectionsUI
{
    /// <summary>
    /// All members are static, and the lookup tables below live for the whole process and are
    /// shared by every call to GetUnitsSet.
    /// </summary>
    public class UnitsTransform
    {
        private static UnitsSet astUnitsManager = new UnitsSet();
        /// <summary>
        /// Maps a Revit unit type id to an Advance Steel system unit for the section-modulus
        /// category only, which is index 0 in GetUnitsSet. It holds five cubic units, and any other
        /// Revit unit used for section modulus keeps the group default.
        /// </summary>
        static Dictionary<ForgeTypeId, Unit.eSystemUnits> m_SystemUnit_SectionModulus = new Dictionary<ForgeTypeId, Unit.eSystemUnits>();
        /// <summary>
        /// Maps a Revit unit type id to an Advance Steel system unit for every category except
        /// section modulus. Several Revit units share one target, for example Feet and
        /// FeetFractionalInches both give kSystemUnitsSI_ft.
        /// </summary>
        static Dictionary<ForgeTypeId, Unit.eSystemUnits> m_SystemUnit = new Dictionary<ForgeTypeId, Unit.eSystemUnits>();
        /// <summary>
        /// Maps a Revit unit type id to an Advance Steel representation. It serves all categories,
        /// section modulus included, because GetASUnit reads it whichever unit map it was given.
        /// </summary>
        static Dictionary<ForgeTypeId, Unit.eSystemRepresentation> m_SystRepr = new Dictionary<ForgeTypeId, Unit.eSystemRepresentation>();
        /// <summary>
        /// Maps a Revit unit type id to the precision table for that unit. The values are
        /// references to the per-style dictionaries below, so several keys share one table
        /// instance, and clearing an inner table empties it for every key that points to it.
        /// </summary>
        static Dictionary<ForgeTypeId, Dictionary<int, Unit.eUnitsPrecision>> m_UnitsPrec = new Dictionary<ForgeTypeId, Dictionary<int, Unit.eUnitsPrecision>>();
        /// <summary>
        /// Each precision table is keyed by the integer step count 1/Accuracy taken from the Revit
        /// format, so accuracy 1 gives key 1 and accuracy 0.5 gives key 2. Each table maps that
        /// count to the Advance Steel precision enum for one display style.
        /// </summary>
        static Dictionary<int, Unit.eUnitsPrecision> m_DecimalPrec = new Dictionary<int, Unit.eUnitsPrecision>();
        static Dictionary<int, Unit.eUnitsPrecision> m_DecimalInchPrec = new Dictionary<int, Unit.eUnitsPrecision>();
        /// <summary>
        /// Keyed by the fractional-inch denominator, so an accuracy of 1/16 inch looks up key 16.
        /// </summary>
        static Dictionary<int, Unit.eUnitsPrecision> m_FractionalInchPrec = new Dictionary<int, Unit.eUnitsPrecision>();
        /// <summary>
        /// Used for feet-and-fractional-inches. GetASUnit converts that accuracy from feet to
        /// inches before the lookup, so the key is again an inch denominator.
        /// </summary>
        static Dictionary<int, Unit.eUnitsPrecision> m_ArchitecturalPrec = new Dictionary<int, Unit.eUnitsPrecision>();
        static Dictionary<int, Unit.eUnitsPrecision> m_DecimalSquarePrec = new Dictionary<int, Unit.eUnitsPrecision>();
        static Dictionary<int, Unit.eUnitsPrecision> m_DecimalSquareInchPrec = new Dictionary<int, Unit.eUnitsPrecision>();
        static Dictionary<int, Unit.eUnitsPrecision> m_DecimalCubicPrec = new Dictionary<int, Unit.eUnitsPrecision>();
        static Dictionary<int, Unit.eUnitsPrecision> m_DecimalCubicInchPrec = new Dictionary<int, Unit.eUnitsPrecision>();
        static Dictionary<int, Unit.eUnitsPrecision> m_DecimalFourthPrec = new Dictionary<int, Unit.eUnitsPrecision>();
        static Dictionary<int, Unit.eUnitsPrecision> m_DecimalFourthInchPrec = new Dictionary<int, Unit.eUnitsPrecision>();
        /// <summary>
        /// The angle tables run up to 100000000, two powers of ten beyond the length, area, volume
        /// and fourth-power tables, so they cover accuracies down to 1e-8.
        /// </summary>
        static Dictionary<int, Unit.eUnitsPrecision> m_DecimalDegreePrec = new Dictionary<int, Unit.eUnitsPrecision>();
        /// <summary>
        /// Keys are steps per degree. An accuracy of 1/60 degree gives 60 and kDegreeMinutePrec1,
        /// and 1/3600 gives 3600 and kDegreeMinutePrec2. After that, each key is ten times the
        /// previous one.
        /// </summary>
        static Dictionary<int, Unit.eUnitsPrecision> m_DegreeMinutePrec = new Dictionary<int, Unit.eUnitsPrecision>();
        static Dictionary<int, Unit.eUnitsPrecision> m_RadianPrec = new Dictionary<int, Unit.eUnitsPrecision>();
        static Dictionary<int, Unit.eUnitsPrecision> m_GradPrec = new Dictionary<int, Unit.eUnitsPrecision>();

        /// <summary>
        /// Builds a fresh UnitsSet for doc. Each category starts from a hard-coded default unit,
        /// representation and precision. GetASUnit then replaces whichever of those the lookup
        /// tables can match for the Revit format options of the corresponding spec. If FillUnits
        /// has not run, or Clear ran after it, every lookup misses and the result holds only the
        /// defaults.
        /// </summary>
        public static UnitsSet GetUnitsSet(Document doc)
        {
            // A new set is built on each call, so nothing from earlier calls carries over into the
            // result.
            UnitsSet unitSet = new UnitsSet();

            // These are the project-wide Revit units. GetFormatOptions below takes the display
            // format for one spec from them.
            var units = doc.GetUnits();

            // Each item pairs an Advance Steel unit category with its default unit, default
            // representation and default precision, plus the Revit format to translate. The loop
            // below reads them back as Item1 to Item5 in that order.
            var groups = new Groups<Unit.eUnitType, Unit.eSystemUnits, Unit.eSystemRepresentation, Unit.eUnitsPrecision, FormatOptions>();
            // This must stay the first item. The loop chooses the section-modulus unit map only
            // for index 0, so moving this entry would send it through the general map and send
            // another category through the section-modulus one.
            groups.AddItem(
                Unit.eUnitType.kSectionModulusUnit,
                Unit.eSystemUnits.kSystemUnitsSI_sm_modulus_inch,
                Unit.eSystemRepresentation.kSystemReprSI_cube_dm,
                Unit.eUnitsPrecision.kPrec3,
                units.GetFormatOptions(SpecTypeId.SectionModulus));

            // Revit's moment of inertia spec feeds the Advance Steel area-moment category, and its
            // fourth-power units are looked up in the general unit map.
            groups.AddItem(
                Unit.eUnitType.kAreaMomentUnit,
                Unit.eSystemUnits.kSystemUnitsSI_sm_fourth_inch,
                Unit.eSystemRepresentation.kSystemReprSI_sm_fourth,
                Unit.eUnitsPrecision.kPrec3,
                units.GetFormatOptions(SpecTypeId.MomentOfInertia));

            // kLength and kLengthLine both read the Revit Length format with the same defaults, so
            // they always end up with identical unit, representation and precision.
            groups.AddItem(
                Unit.eUnitType.kLength,
                Unit.eSystemUnits.kSystemUnitsSI_ft,
                Unit.eSystemRepresentation.kLenInchesQuart,
                Unit.eUnitsPrecision.kArchitecturalPrec8,
                units.GetFormatOptions(SpecTypeId.Length));

            groups.AddItem(
                Unit.eUnitType.kLengthLine,
                Unit.eSystemUnits.kSystemUnitsSI_ft,
                Unit.eSystemRepresentation.kLenInchesQuart,
                Unit.eUnitsPrecision.kArchitecturalPrec8,
                units.GetFormatOptions(SpecTypeId.Length));

            // Area defaults to the square-inch unit with kPrec3. GetASUnit only replaces this
            // precision when the Revit area accuracy is found in one of the area precision tables.
            groups.AddItem(
                Unit.eUnitType.kArea,
                Unit.eSystemUnits.kSystemUnitsSI_sm_inch,
                Unit.eSystemRepresentation.kSystemReprSI_sm_dm,
                Unit.eUnitsPrecision.kPrec3,
                units.GetFormatOptions(SpecTypeId.Area));

            // Volume uses the general map, so a Revit cubic unit gets its volume mapping here even
            // though the same unit id maps differently in the section-modulus group.
            groups.AddItem(
                Unit.eUnitType.kVolume,
                Unit.eSystemUnits.kSystemUnitsSI_sm_cube_inch,
                Unit.eSystemRepresentation.kSystemReprSI_cube_dm,
                Unit.eUnitsPrecision.kPrec3,
                units.GetFormatOptions(SpecTypeId.Volume));

            // Angles default to degrees with kPrec3. When the Revit accuracy is found in one of
            // the four angle tables, that precision is replaced with an angle-specific one.
            groups.AddItem(
                Unit.eUnitType.kAngle,
                Unit.eSystemUnits.kSystemUnitsDegree,
                Unit.eSystemRepresentation.kSystemReprDegree,
                Unit.eUnitsPrecision.kPrec3,
                units.GetFormatOptions(SpecTypeId.Angle));

            // Force, moment and stress all default to the kSystemReprSI_N representation. Every
            // force, moment and stress unit that FillUnits lists maps to that same representation,
            // so for these categories only unit and precision can change.
            groups.AddItem(
                Unit.eUnitType.kForce,
                Unit.eSystemUnits.kUnitForceKip,
                Unit.eSystemRepresentation.kSystemReprSI_N,
                Unit.eUnitsPrecision.kPrec3,
                units.GetFormatOptions(SpecTypeId.Force));

            groups.AddItem(
                Unit.eUnitType.kMoment,
                Unit.eSystemUnits.kUnitMomentKipFoot,
                Unit.eSystemRepresentation.kSystemReprSI_N,
                Unit.eUnitsPrecision.kPrec3,
                units.GetFormatOptions(SpecTypeId.Moment));

            // The stress default unit is only kept when the Revit stress unit has no entry in the
            // general unit map.
            groups.AddItem(
                Unit.eUnitType.kStress,
                Unit.eSystemUnits.kUnitStressKiloNewtonsPerSquareCentimeter,
                Unit.eSystemRepresentation.kSystemReprSI_N,
                Unit.eUnitsPrecision.kPrec3,
                units.GetFormatOptions(SpecTypeId.Stress));

            // The loop runs in insertion order, because k is also used to detect the
            // section-modulus entry.
            for ( int k=0; k<groups.Count; k++)
            {
                Tuple<Unit.eUnitType, Unit.eSystemUnits, Unit.eSystemRepresentation, Unit.eUnitsPrecision, FormatOptions> unit = groups[k];
                // The query is seeded with the defaults because GetASUnit reads them back as its
                // fallback for any key it cannot map.
                Unit unitQuery = new Unit();
                // Unit stores its keys as ints, so every enum value passes through an int cast on
                // the way in and on the way out.
                unitQuery.setKeys((int)unit.Item2, (int)unit.Item3, (int)unit.Item4);
                // The bool result is ignored, and the outcome is read from unitQuery, which
                // GetASUnit rewrites through ref.
                GetASUnit(unit.Item5, k==0 ? m_SystemUnit_SectionModulus : m_SystemUnit, ref unitQuery);
                // With Revit Millimeters at accuracy 1 for Length, the kLength entry receives
                // kSystemUnitsSI_mm, kSystemReprSI_cm and kPrec1.
                unitSet.SetUnit(unit.Item1, (int)unitQuery.UnitKey, (int)unitQuery.ReprKey, (int)unitQuery.PrecisionKey);                
            }
            // Only the returned set is new; the static tables are read and left unchanged.
            return unitSet;
        }

        /// <summary>
        /// Rewrites the three keys of unitAS in place. Each key starts as the value already in
        /// unitAS and is replaced only when its table has an entry for the Revit unit type id, so
        /// unit, representation and precision are mapped independently. unitsMap chooses the unit
        /// table, while representation and precision always come from the shared static tables. The
        /// returned flag reflects only the representation lookup, because res is reassigned before
        /// it is returned.
        /// </summary>
        private static bool GetASUnit(FormatOptions unitRevit, Dictionary<ForgeTypeId, Unit.eSystemUnits> unitsMap, ref Unit unitAS)
        {
            bool res = false;
            // Reading the caller's keys first gives each lookup below its fallback value.
            unitAS.getKeys(out int unitKey, out int reprKey, out int precisionKey);
            Unit.eSystemUnits unit = (Unit.eSystemUnits)unitKey;
            // get unit
            res = unitsMap.TryGetValue(unitRevit.GetUnitTypeId(), out Unit.eSystemUnits mappedUnit);
            if (res)
                unit = mappedUnit;
            // get representation
            Unit.eSystemRepresentation repr = (Unit.eSystemRepresentation)reprKey;
            // This overwrites the result of the unit lookup, so from here res tells only whether a
            // representation was found.
            res = m_SystRepr.TryGetValue(unitRevit.GetUnitTypeId(), out Unit.eSystemRepresentation mappedRepr);
            if (res)
                repr = mappedRepr;
            // get precision
            Unit.eUnitsPrecision prec = (Unit.eUnitsPrecision)precisionKey;
            // Precision needs two lookups: first the table for this unit type, then the entry for
            // the accuracy step count inside that table. A unit type with no table keeps the
            // incoming precision.
            if (m_UnitsPrec.TryGetValue(unitRevit.GetUnitTypeId(), out Dictionary<int, Unit.eUnitsPrecision> currPrecMap))
            {
                Unit.eUnitsPrecision mappedPrec;
                bool precFound;
                // Feet-and-fractional-inches is the only unit whose accuracy is scaled.
                // Multiplying by 12 treats the accuracy as feet and converts it to inches, so an
                // accuracy of 1/96 gives 1/(1/96*12) = 8 and kArchitecturalPrec8.
                if (
                    unitRevit.GetUnitTypeId() == UnitTypeId.FeetFractionalInches)
                    precFound = currPrecMap.TryGetValue((int)(1 / (unitRevit.Accuracy * 12)), out mappedPrec);
                else
                    precFound = currPrecMap.TryGetValue((int)(1 / unitRevit.Accuracy), out mappedPrec);
                // A step count with no key leaves the incoming precision, so only the exact counts
                // listed in FillUnits change it.
                if (precFound)
                    prec = mappedPrec;
            }
            // All three keys are written back even when nothing matched, in which case unitAS ends
            // with its starting values.
            unitAS.setKeys((int)unit, (int)repr, (int)prec);
            return res;
        }
        /// <summary>
        /// Loads every lookup table. Dictionary.Add throws on a duplicate key, so a second call
        /// without Clear in between fails at its first entry. Call this once before GetUnitsSet,
        /// and again after each Clear.
        /// </summary>
        public static void FillUnits()
        {
            // Feet and FeetFractionalInches share the foot unit but get different representations
            // and precision tables below, and that separates decimal display from
            // feet-and-fractional-inch display.
            m_SystemUnit.Add(UnitTypeId.Feet, Unit.eSystemUnits.kSystemUnitsSI_ft);
            m_SystemUnit.Add(UnitTypeId.FeetFractionalInches, Unit.eSystemUnits.kSystemUnitsSI_ft);
            m_SystemUnit.Add(UnitTypeId.Inches, Unit.eSystemUnits.kSystemUnitsSI_inch);
            m_SystemUnit.Add(UnitTypeId.FractionalInches, Unit.eSystemUnits.kSystemUnitsSI_inch);
            m_SystemUnit.Add(UnitTypeId.Meters, Unit.eSystemUnits.kSystemUnitsSI_m);
            m_SystemUnit.Add(UnitTypeId.Decimeters, Unit.eSystemUnits.kSystemUnitsSI_dm);
            m_SystemUnit.Add(UnitTypeId.Centimeters, Unit.eSystemUnits.kSystemUnitsSI_cm);
            m_SystemUnit.Add(UnitTypeId.Millimeters, Unit.eSystemUnits.kSystemUnitsSI_mm);
            // MetersCentimeters maps to the same unit as plain Meters.
            m_SystemUnit.Add(UnitTypeId.MetersCentimeters, Unit.eSystemUnits.kSystemUnitsSI_m);

            // Feet and Inches take kSystemReprSI_m here, while every metric length unit from
            // millimeters to meters takes kSystemReprSI_cm.
            m_SystRepr.Add(UnitTypeId.Feet, Unit.eSystemRepresentation.kSystemReprSI_m);
            m_SystRepr.Add(UnitTypeId.FeetFractionalInches, Unit.eSystemRepresentation.kLenInchesQuart);
            m_SystRepr.Add(UnitTypeId.Inches, Unit.eSystemRepresentation.kSystemReprSI_m);
            m_SystRepr.Add(UnitTypeId.FractionalInches, Unit.eSystemRepresentation.kSystemReprInchesFract);
            m_SystRepr.Add(UnitTypeId.Meters, Unit.eSystemRepresentation.kSystemReprSI_cm);
            m_SystRepr.Add(UnitTypeId.Decimeters, Unit.eSystemRepresentation.kSystemReprSI_cm);
            m_SystRepr.Add(UnitTypeId.Centimeters, Unit.eSystemRepresentation.kSystemReprSI_cm);
            m_SystRepr.Add(UnitTypeId.MetersCentimeters, Unit.eSystemRepresentation.kSystemReprSI_cm);
            m_SystRepr.Add(UnitTypeId.Millimeters, Unit.eSystemRepresentation.kSystemReprSI_cm);

            //angles
            m_SystemUnit.Add(UnitTypeId.Degrees, Unit.eSystemUnits.kSystemUnitsDegree);
            // Each of the four Revit angle units gets its own unit, representation and precision
            // table, unlike lengths, where several units share them.
            m_SystemUnit.Add(UnitTypeId.DegreesMinutes, Unit.eSystemUnits.kSystemUnitsDegreeMinute);
            m_SystemUnit.Add(UnitTypeId.Radians, Unit.eSystemUnits.kSystemUnitsRad);
            m_SystemUnit.Add(UnitTypeId.Gradians, Unit.eSystemUnits.kSystemUnitsGrad);

            m_SystRepr.Add(UnitTypeId.Degrees, Unit.eSystemRepresentation.kSystemReprDegree);
            m_SystRepr.Add(UnitTypeId.DegreesMinutes, Unit.eSystemRepresentation.kSystemDegreeMinute);
            m_SystRepr.Add(UnitTypeId.Radians, Unit.eSystemRepresentation.kSystemReprRad);
            m_SystRepr.Add(UnitTypeId.Gradians, Unit.eSystemRepresentation.kSystemReprGrad);

            //area
            m_SystemUnit.Add(UnitTypeId.SquareFeet, Unit.eSystemUnits.kSystemUnitsSI_sm_ft);
            // Acres share the square-foot unit and Hectares map to kSystemUnitsSI_ar. All area
            // units share one representation, so only unit and precision vary between them.
            m_SystemUnit.Add(UnitTypeId.SquareInches, Unit.eSystemUnits.kSystemUnitsSI_sm_inch);
            m_SystemUnit.Add(UnitTypeId.SquareMeters, Unit.eSystemUnits.kSystemUnitsSI_sm);
            m_SystemUnit.Add(UnitTypeId.SquareCentimeters, Unit.eSystemUnits.kSystemUnitsSI_sm_cm);
            m_SystemUnit.Add(UnitTypeId.SquareMillimeters, Unit.eSystemUnits.kSystemUnitsSI_sm_mm);
            m_SystemUnit.Add(UnitTypeId.Acres, Unit.eSystemUnits.kSystemUnitsSI_sm_ft);
            m_SystemUnit.Add(UnitTypeId.Hectares, Unit.eSystemUnits.kSystemUnitsSI_ar);

            m_SystRepr.Add(UnitTypeId.SquareFeet, Unit.eSystemRepresentation.kSystemReprSI_sm);
            m_SystRepr.Add(UnitTypeId.SquareInches, Unit.eSystemRepresentation.kSystemReprSI_sm);
            m_SystRepr.Add(UnitTypeId.SquareMeters, Unit.eSystemRepresentation.kSystemReprSI_sm);
            m_SystRepr.Add(UnitTypeId.SquareCentimeters, Unit.eSystemRepresentation.kSystemReprSI_sm);
            m_SystRepr.Add(UnitTypeId.SquareMillimeters, Unit.eSystemRepresentation.kSystemReprSI_sm);
            m_SystRepr.Add(UnitTypeId.Acres, Unit.eSystemRepresentation.kSystemReprSI_sm);
            m_SystRepr.Add(UnitTypeId.Hectares, Unit.eSystemRepresentation.kSystemReprSI_sm);

            //volume
            m_SystemUnit.Add(UnitTypeId.CubicYards, Unit.eSystemUnits.kSystemUnitsSI_sm_cube_yd);
            // UsGallons share the cubic-foot unit. These entries serve the volume category;
            // section modulus reads the separate map filled just below.
            m_SystemUnit.Add(UnitTypeId.CubicFeet, Unit.eSystemUnits.kSystemUnitsSI_sm_cube_ft);
            m_SystemUnit.Add(UnitTypeId.CubicInches, Unit.eSystemUnits.kSystemUnitsSI_sm_cube_inch);
            m_SystemUnit.Add(UnitTypeId.CubicMeters, Unit.eSystemUnits.kSystemUnitsSI_sm_cube);
            m_SystemUnit.Add(UnitTypeId.CubicCentimeters, Unit.eSystemUnits.kSystemUnitsSI_sm_cube_cm);
            m_SystemUnit.Add(UnitTypeId.CubicMillimeters, Unit.eSystemUnits.kSystemUnitsSI_sm_cube_mm);
            m_SystemUnit.Add(UnitTypeId.Liters, Unit.eSystemUnits.kSystemUnitsSI_l);
            m_SystemUnit.Add(UnitTypeId.UsGallons, Unit.eSystemUnits.kSystemUnitsSI_sm_cube_ft);

            // Only these five cubic units have a section-modulus mapping. Any other Revit unit
            // used for SectionModulus, such as cubic yards, keeps the default
            // kSystemUnitsSI_sm_modulus_inch.
            m_SystemUnit_SectionModulus.Add(UnitTypeId.CubicFeet, Unit.eSystemUnits.kSystemUnitsSI_sm_modulus_inch);
            m_SystemUnit_SectionModulus.Add(UnitTypeId.CubicInches, Unit.eSystemUnits.kSystemUnitsSI_sm_modulus_inch);
            m_SystemUnit_SectionModulus.Add(UnitTypeId.CubicMeters, Unit.eSystemUnits.kSystemUnitsSI_sm_cube_dm);
            m_SystemUnit_SectionModulus.Add(UnitTypeId.CubicCentimeters, Unit.eSystemUnits.kSystemUnitsSI_sm_modulus_cm);
            m_SystemUnit_SectionModulus.Add(UnitTypeId.CubicMillimeters, Unit.eSystemUnits.kSystemUnitsSI_sm_modulus_mm);

            // These cubic representations serve both volume and section modulus, since GetASUnit
            // takes them from the shared m_SystRepr whichever unit map it was given.
            m_SystRepr.Add(UnitTypeId.CubicYards, Unit.eSystemRepresentation.kSystemReprSI_cube_dm);
            m_SystRepr.Add(UnitTypeId.CubicFeet, Unit.eSystemRepresentation.kSystemReprSI_cube_dm);
            m_SystRepr.Add(UnitTypeId.CubicInches, Unit.eSystemRepresentation.kSystemReprSI_cube_dm);
            m_SystRepr.Add(UnitTypeId.CubicMeters, Unit.eSystemRepresentation.kSystemReprSI_sm_cube);
            m_SystRepr.Add(UnitTypeId.CubicCentimeters, Unit.eSystemRepresentation.kSystemReprSI_sm_cube);
            m_SystRepr.Add(UnitTypeId.CubicMillimeters, Unit.eSystemRepresentation.kSystemReprSI_sm_cube);
            m_SystRepr.Add(UnitTypeId.Liters, Unit.eSystemRepresentation.kSystemReprSI_sm_cube);
            m_SystRepr.Add(UnitTypeId.UsGallons, Unit.eSystemRepresentation.kSystemReprSI_cube_dm);

            //Force
            m_SystemUnit.Add(UnitTypeId.Newtons, Unit.eSystemUnits.kUnitForceNewton);
            // PoundsForce shares kUnitForceKip with Kips, so both give the same Advance Steel
            // force unit.
            m_SystemUnit.Add(UnitTypeId.Dekanewtons, Unit.eSystemUnits.kUnitForceDekaNewton);
            m_SystemUnit.Add(UnitTypeId.Kilonewtons, Unit.eSystemUnits.kUnitForceKiloNewton);
            m_SystemUnit.Add(UnitTypeId.Kips, Unit.eSystemUnits.kUnitForceKip);
            m_SystemUnit.Add(UnitTypeId.KilogramsForce, Unit.eSystemUnits.kUnitForceKilogram);
            m_SystemUnit.Add(UnitTypeId.TonnesForce, Unit.eSystemUnits.kUnitForceTonne);
            m_SystemUnit.Add(UnitTypeId.PoundsForce, Unit.eSystemUnits.kUnitForceKip);
            m_SystemUnit.Add(UnitTypeId.Meganewtons, Unit.eSystemUnits.kUnitForceMegaNewton);

            m_SystRepr.Add(UnitTypeId.Newtons, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.Dekanewtons, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.Kilonewtons, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.Kips, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.KilogramsForce, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.TonnesForce, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.PoundsForce, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.Meganewtons, Unit.eSystemRepresentation.kSystemReprSI_N);

            //moment
            m_SystemUnit.Add(UnitTypeId.DekanewtonMeters, Unit.eSystemUnits.kUnitMomentDekaNewtonMeter);
            // PoundForceFeet shares kUnitMomentKipFoot with KipFeet.
            m_SystemUnit.Add(UnitTypeId.KilonewtonMeters, Unit.eSystemUnits.kUnitMomentKiloNewtonMeter);
            m_SystemUnit.Add(UnitTypeId.KipFeet, Unit.eSystemUnits.kUnitMomentKipFoot);
            m_SystemUnit.Add(UnitTypeId.KilogramForceMeters, Unit.eSystemUnits.kUnitMomentKiloGramMeter);
            m_SystemUnit.Add(UnitTypeId.TonneForceMeters, Unit.eSystemUnits.kUnitMomentTonneMeter);
            m_SystemUnit.Add(UnitTypeId.PoundForceFeet, Unit.eSystemUnits.kUnitMomentKipFoot);
            m_SystemUnit.Add(UnitTypeId.NewtonMeters, Unit.eSystemUnits.kUnitMomentNewtonMeter);
            m_SystemUnit.Add(UnitTypeId.MeganewtonMeters, Unit.eSystemUnits.kUnitMomentMegaNewtonMeter);

            m_SystRepr.Add(UnitTypeId.DekanewtonMeters, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.KilonewtonMeters, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.KipFeet, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.KilogramForceMeters, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.TonneForceMeters, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.PoundForceFeet, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.NewtonMeters, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.MeganewtonMeters, Unit.eSystemRepresentation.kSystemReprSI_N);

            //moment of inertia
            m_SystemUnit.Add(UnitTypeId.FeetToTheFourthPower, Unit.eSystemUnits.kSystemUnitsSI_sm_fourth_inch);
            // Feet and inches to the fourth power both map to the inch-based fourth-power unit,
            // and they use the inch precision table.
            m_SystemUnit.Add(UnitTypeId.InchesToTheFourthPower, Unit.eSystemUnits.kSystemUnitsSI_sm_fourth_inch);
            m_SystemUnit.Add(UnitTypeId.MetersToTheFourthPower, Unit.eSystemUnits.kSystemUnitsSI_sm_fourth_dm);
            m_SystemUnit.Add(UnitTypeId.CentimetersToTheFourthPower, Unit.eSystemUnits.kSystemUnitsSI_sm_fourth_cm);
            m_SystemUnit.Add(UnitTypeId.MillimetersToTheFourthPower, Unit.eSystemUnits.kSystemUnitsSI_sm_fourth_mm);

            m_SystRepr.Add(UnitTypeId.FeetToTheFourthPower, Unit.eSystemRepresentation.kSystemReprSI_sm_fourth);
            m_SystRepr.Add(UnitTypeId.InchesToTheFourthPower, Unit.eSystemRepresentation.kSystemReprSI_sm_fourth);
            m_SystRepr.Add(UnitTypeId.MetersToTheFourthPower, Unit.eSystemRepresentation.kSystemReprSI_sm_fourth_dm);
            m_SystRepr.Add(UnitTypeId.CentimetersToTheFourthPower, Unit.eSystemRepresentation.kSystemReprSI_sm_fourth_dm);
            m_SystRepr.Add(UnitTypeId.MillimetersToTheFourthPower, Unit.eSystemRepresentation.kSystemReprSI_sm_fourth_dm);

            //stress
            m_SystemUnit.Add(UnitTypeId.DekanewtonsPerSquareMeter, Unit.eSystemUnits.kUnitStressKiloNewtonsPerSquareMeter);
            // Each stress unit is mapped one by one, and several share a target. For example,
            // DekanewtonsPerSquareMeter, KilonewtonsPerSquareMeter and NewtonsPerSquareMeter all
            // give kUnitStressKiloNewtonsPerSquareMeter.
            m_SystemUnit.Add(UnitTypeId.NewtonsPerSquareMillimeter, Unit.eSystemUnits.kUnitStressNewtonsPerSquareCentimeter);
            m_SystemUnit.Add(UnitTypeId.KilonewtonsPerSquareMeter, Unit.eSystemUnits.kUnitStressKiloNewtonsPerSquareMeter);
            m_SystemUnit.Add(UnitTypeId.KipsPerSquareInch, Unit.eSystemUnits.kUnitStressKilopondsPerSquareCentimeter);
            m_SystemUnit.Add(UnitTypeId.KipsPerSquareFoot, Unit.eSystemUnits.kUnitStressKilopondsPerSquareCentimeter);
            m_SystemUnit.Add(UnitTypeId.KilogramsForcePerSquareMeter, Unit.eSystemUnits.kUnitStressNewtonsPerSquareMeter);
            m_SystemUnit.Add(UnitTypeId.TonnesForcePerSquareMeter, Unit.eSystemUnits.kUnitStressKiloGramsPerSquareMeter);
            m_SystemUnit.Add(UnitTypeId.NewtonsPerSquareMeter, Unit.eSystemUnits.kUnitStressKiloNewtonsPerSquareMeter);
            m_SystemUnit.Add(UnitTypeId.KilonewtonsPerSquareMillimeter, Unit.eSystemUnits.kUnitStressKiloNewtonsPerSquareCentimeter);
            m_SystemUnit.Add(UnitTypeId.KilonewtonsPerSquareCentimeter, Unit.eSystemUnits.kUnitStressKiloNewtonsPerSquareCentimeter);
            m_SystemUnit.Add(UnitTypeId.Pascals, Unit.eSystemUnits.kUnitStressPascal);
            m_SystemUnit.Add(UnitTypeId.Megapascals, Unit.eSystemUnits.kUnitStressMegaPascal);
            m_SystemUnit.Add(UnitTypeId.Bars, Unit.eSystemUnits.kUnitStressBar);

            m_SystRepr.Add(UnitTypeId.DekanewtonsPerSquareMeter, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.NewtonsPerSquareMillimeter, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.KilonewtonsPerSquareMeter, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.KipsPerSquareInch, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.KipsPerSquareFoot, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.KilogramsForcePerSquareMeter, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.TonnesForcePerSquareMeter, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.NewtonsPerSquareMeter, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.KilonewtonsPerSquareMillimeter, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.KilonewtonsPerSquareCentimeter, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.Pascals, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.Megapascals, Unit.eSystemRepresentation.kSystemReprSI_N);
            m_SystRepr.Add(UnitTypeId.Bars, Unit.eSystemRepresentation.kSystemReprSI_N);

            //precision
            m_FractionalInchPrec.Add(1, Unit.eUnitsPrecision.kFractPrec0);
            // Fractional and architectural keys are power-of-two denominators from 1 to 256, with
            // key 1 mapping to the Prec0 value of each style.
            m_FractionalInchPrec.Add(2, Unit.eUnitsPrecision.kFractPrec2);
            m_FractionalInchPrec.Add(4, Unit.eUnitsPrecision.kFractPrec4);
            m_FractionalInchPrec.Add(8, Unit.eUnitsPrecision.kFractPrec8);
            m_FractionalInchPrec.Add(16, Unit.eUnitsPrecision.kFractPrec16);
            m_FractionalInchPrec.Add(32, Unit.eUnitsPrecision.kFractPrec32);
            m_FractionalInchPrec.Add(64, Unit.eUnitsPrecision.kFractPrec64);
            m_FractionalInchPrec.Add(128, Unit.eUnitsPrecision.kFractPrec128);
            m_FractionalInchPrec.Add(256, Unit.eUnitsPrecision.kFractPrec256);

            m_ArchitecturalPrec.Add(1, Unit.eUnitsPrecision.kArchitecturalPrec0);
            m_ArchitecturalPrec.Add(2, Unit.eUnitsPrecision.kArchitecturalPrec2);
            m_ArchitecturalPrec.Add(4, Unit.eUnitsPrecision.kArchitecturalPrec4);
            m_ArchitecturalPrec.Add(8, Unit.eUnitsPrecision.kArchitecturalPrec8);
            m_ArchitecturalPrec.Add(16, Unit.eUnitsPrecision.kArchitecturalPrec16);
            m_ArchitecturalPrec.Add(32, Unit.eUnitsPrecision.kArchitecturalPrec32);
            m_ArchitecturalPrec.Add(64, Unit.eUnitsPrecision.kArchitecturalPrec64);
            m_ArchitecturalPrec.Add(128, Unit.eUnitsPrecision.kArchitecturalPrec128);
            m_ArchitecturalPrec.Add(256, Unit.eUnitsPrecision.kArchitecturalPrec256);

            // Decimal keys are powers of ten. Key 1 gives kPrec1 and each tenfold key moves one
            // step, up to 1000000 and kPrec7; the area, volume, fourth-power and inch tables
            // follow the same pattern.
            m_DecimalPrec.Add(1, Unit.eUnitsPrecision.kPrec1);
            m_DecimalPrec.Add(10, Unit.eUnitsPrecision.kPrec2);
            m_DecimalPrec.Add(100, Unit.eUnitsPrecision.kPrec3);
            m_DecimalPrec.Add(1000, Unit.eUnitsPrecision.kPrec4);
            m_DecimalPrec.Add(10000, Unit.eUnitsPrecision.kPrec5);
            m_DecimalPrec.Add(100000, Unit.eUnitsPrecision.kPrec6);
            m_DecimalPrec.Add(1000000, Unit.eUnitsPrecision.kPrec7);

            m_DecimalSquarePrec.Add(1, Unit.eUnitsPrecision.kAreaPrec1);
            m_DecimalSquarePrec.Add(10, Unit.eUnitsPrecision.kAreaPrec2);
            m_DecimalSquarePrec.Add(100, Unit.eUnitsPrecision.kAreaPrec3);
            m_DecimalSquarePrec.Add(1000, Unit.eUnitsPrecision.kAreaPrec4);
            m_DecimalSquarePrec.Add(10000, Unit.eUnitsPrecision.kAreaPrec5);
            m_DecimalSquarePrec.Add(100000, Unit.eUnitsPrecision.kAreaPrec6);
            m_DecimalSquarePrec.Add(1000000, Unit.eUnitsPrecision.kAreaPrec7);

            m_DecimalSquareInchPrec.Add(1, Unit.eUnitsPrecision.kAreaInchPrec1);
            m_DecimalSquareInchPrec.Add(10, Unit.eUnitsPrecision.kAreaInchPrec2);
            m_DecimalSquareInchPrec.Add(100, Unit.eUnitsPrecision.kAreaInchPrec3);
            m_DecimalSquareInchPrec.Add(1000, Unit.eUnitsPrecision.kAreaInchPrec4);
            m_DecimalSquareInchPrec.Add(10000, Unit.eUnitsPrecision.kAreaInchPrec5);
            m_DecimalSquareInchPrec.Add(100000, Unit.eUnitsPrecision.kAreaInchPrec6);
            m_DecimalSquareInchPrec.Add(1000000, Unit.eUnitsPrecision.kAreaInchPrec7);

            m_DecimalCubicPrec.Add(1, Unit.eUnitsPrecision.kVolumePrec1);
            m_DecimalCubicPrec.Add(10, Unit.eUnitsPrecision.kVolumePrec2);
            m_DecimalCubicPrec.Add(100, Unit.eUnitsPrecision.kVolumePrec3);
            m_DecimalCubicPrec.Add(1000, Unit.eUnitsPrecision.kVolumePrec4);
            m_DecimalCubicPrec.Add(10000, Unit.eUnitsPrecision.kVolumePrec5);
            m_DecimalCubicPrec.Add(100000, Unit.eUnitsPrecision.kVolumePrec6);
            m_DecimalCubicPrec.Add(1000000, Unit.eUnitsPrecision.kVolumePrec7);

            m_DecimalCubicInchPrec.Add(1, Unit.eUnitsPrecision.kVolumeInchPrec1);
            m_DecimalCubicInchPrec.Add(10, Unit.eUnitsPrecision.kVolumeInchPrec2);
            m_DecimalCubicInchPrec.Add(100, Unit.eUnitsPrecision.kVolumeInchPrec3);
            m_DecimalCubicInchPrec.Add(1000, Unit.eUnitsPrecision.kVolumeInchPrec4);
            m_DecimalCubicInchPrec.Add(10000, Unit.eUnitsPrecision.kVolumeInchPrec5);
            m_DecimalCubicInchPrec.Add(100000, Unit.eUnitsPrecision.kVolumeInchPrec6);
            m_DecimalCubicInchPrec.Add(1000000, Unit.eUnitsPrecision.kVolumeInchPrec7);

            m_DecimalFourthPrec.Add(1, Unit.eUnitsPrecision.kAreaMomentPrec1);
            m_DecimalFourthPrec.Add(10, Unit.eUnitsPrecision.kAreaMomentPrec2);
            m_DecimalFourthPrec.Add(100, Unit.eUnitsPrecision.kAreaMomentPrec3);
            m_DecimalFourthPrec.Add(1000, Unit.eUnitsPrecision.kAreaMomentPrec4);
            m_DecimalFourthPrec.Add(10000, Unit.eUnitsPrecision.kAreaMomentPrec5);
            m_DecimalFourthPrec.Add(100000, Unit.eUnitsPrecision.kAreaMomentPrec6);
            m_DecimalFourthPrec.Add(1000000, Unit.eUnitsPrecision.kAreaMomentPrec7);

            m_DecimalFourthInchPrec.Add(1, Unit.eUnitsPrecision.kAreaMomentInchPrec1);
            m_DecimalFourthInchPrec.Add(10, Unit.eUnitsPrecision.kAreaMomentInchPrec2);
            m_DecimalFourthInchPrec.Add(100, Unit.eUnitsPrecision.kAreaMomentInchPrec3);
            m_DecimalFourthInchPrec.Add(1000, Unit.eUnitsPrecision.kAreaMomentInchPrec4);
            m_DecimalFourthInchPrec.Add(10000, Unit.eUnitsPrecision.kAreaMomentInchPrec5);
            m_DecimalFourthInchPrec.Add(100000, Unit.eUnitsPrecision.kAreaMomentInchPrec6);
            m_DecimalFourthInchPrec.Add(1000000, Unit.eUnitsPrecision.kAreaMomentInchPrec7);

            m_DecimalInchPrec.Add(1, Unit.eUnitsPrecision.kLenInchesPrec1);
            m_DecimalInchPrec.Add(10, Unit.eUnitsPrecision.kLenInchesPrec2);
            m_DecimalInchPrec.Add(100, Unit.eUnitsPrecision.kLenInchesPrec3);
            m_DecimalInchPrec.Add(1000, Unit.eUnitsPrecision.kLenInchesPrec4);
            m_DecimalInchPrec.Add(10000, Unit.eUnitsPrecision.kLenInchesPrec5);
            m_DecimalInchPrec.Add(100000, Unit.eUnitsPrecision.kLenInchesPrec6);
            m_DecimalInchPrec.Add(1000000, Unit.eUnitsPrecision.kLenInchesPrec7);

            // Degree keys start at kDegreePrec0 for key 1, so the enum suffix equals the number of
            // zeros in the key; the kPrec tables above start at kPrec1.
            m_DecimalDegreePrec.Add(1, Unit.eUnitsPrecision.kDegreePrec0);
            m_DecimalDegreePrec.Add(10, Unit.eUnitsPrecision.kDegreePrec1);
            m_DecimalDegreePrec.Add(100, Unit.eUnitsPrecision.kDegreePrec2);
            m_DecimalDegreePrec.Add(1000, Unit.eUnitsPrecision.kDegreePrec3);
            m_DecimalDegreePrec.Add(10000, Unit.eUnitsPrecision.kDegreePrec4);
            m_DecimalDegreePrec.Add(100000, Unit.eUnitsPrecision.kDegreePrec5);
            m_DecimalDegreePrec.Add(1000000, Unit.eUnitsPrecision.kDegreePrec6);
            m_DecimalDegreePrec.Add(10000000, Unit.eUnitsPrecision.kDegreePrec7);
            m_DecimalDegreePrec.Add(100000000, Unit.eUnitsPrecision.kDegreePrec8);

            m_DegreeMinutePrec.Add(1, Unit.eUnitsPrecision.kDegreeMinutePrec0);
            m_DegreeMinutePrec.Add(60, Unit.eUnitsPrecision.kDegreeMinutePrec1);
            m_DegreeMinutePrec.Add(3600, Unit.eUnitsPrecision.kDegreeMinutePrec2);
            m_DegreeMinutePrec.Add(36000, Unit.eUnitsPrecision.kDegreeMinutePrec3);
            m_DegreeMinutePrec.Add(360000, Unit.eUnitsPrecision.kDegreeMinutePrec4);
            m_DegreeMinutePrec.Add(3600000, Unit.eUnitsPrecision.kDegreeMinutePrec5);
            m_DegreeMinutePrec.Add(36000000, Unit.eUnitsPrecision.kDegreeMinutePrec6);

            m_RadianPrec.Add(1, Unit.eUnitsPrecision.kRadianPrec0);
            m_RadianPrec.Add(10, Unit.eUnitsPrecision.kRadianPrec1);
            m_RadianPrec.Add(100, Unit.eUnitsPrecision.kRadianPrec2);
            m_RadianPrec.Add(1000, Unit.eUnitsPrecision.kRadianPrec3);
            m_RadianPrec.Add(10000, Unit.eUnitsPrecision.kRadianPrec4);
            m_RadianPrec.Add(100000, Unit.eUnitsPrecision.kRadianPrec5);
            m_RadianPrec.Add(1000000, Unit.eUnitsPrecision.kRadianPrec6);
            m_RadianPrec.Add(10000000, Unit.eUnitsPrecision.kRadianPrec7);
            m_RadianPrec.Add(100000000, Unit.eUnitsPrecision.kRadianPrec8);

            m_GradPrec.Add(1, Unit.eUnitsPrecision.kGradPrec0);
            m_GradPrec.Add(10, Unit.eUnitsPrecision.kGradPrec1);
            m_GradPrec.Add(100, Unit.eUnitsPrecision.kGradPrec2);
            m_GradPrec.Add(1000, Unit.eUnitsPrecision.kGradPrec3);
            m_GradPrec.Add(10000, Unit.eUnitsPrecision.kGradPrec4);
            m_GradPrec.Add(100000, Unit.eUnitsPrecision.kGradPrec5);
            m_GradPrec.Add(1000000, Unit.eUnitsPrecision.kGradPrec6);
            m_GradPrec.Add(10000000, Unit.eUnitsPrecision.kGradPrec7);
            m_GradPrec.Add(100000000, Unit.eUnitsPrecision.kGradPrec8);

            // Binds each Revit unit type to a precision table. Feet and Inches use the
            // decimal-inch table, and imperial area, volume and fourth-power units use the inch
            // variants, while metric units use the plain ones.
            m_UnitsPrec.Add(UnitTypeId.Feet, m_DecimalInchPrec);
            m_UnitsPrec.Add(UnitTypeId.FeetFractionalInches, m_ArchitecturalPrec);
            m_UnitsPrec.Add(UnitTypeId.Inches, m_DecimalInchPrec);
            m_UnitsPrec.Add(UnitTypeId.FractionalInches, m_FractionalInchPrec);
            m_UnitsPrec.Add(UnitTypeId.Meters, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.Decimeters, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.Centimeters, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.Millimeters, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.MetersCentimeters, m_DecimalPrec);

            m_UnitsPrec.Add(UnitTypeId.Degrees, m_DecimalDegreePrec);
            m_UnitsPrec.Add(UnitTypeId.DegreesMinutes, m_DegreeMinutePrec);
            m_UnitsPrec.Add(UnitTypeId.Radians, m_RadianPrec);
            m_UnitsPrec.Add(UnitTypeId.Gradians, m_GradPrec);

            // Force, moment and stress units all share m_DecimalPrec. A Revit unit type with no
            // entry in m_UnitsPrec keeps its category's default precision in GetASUnit.
            m_UnitsPrec.Add(UnitTypeId.Newtons, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.Dekanewtons, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.Kilonewtons, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.Kips, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.KilogramsForce, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.TonnesForce, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.PoundsForce, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.DekanewtonsPerMeter, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.KilonewtonMeters, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.KipFeet, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.KilogramsForcePerMeter, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.TonnesForcePerMeter, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.PoundForceFeet, m_DecimalPrec);

            m_UnitsPrec.Add(UnitTypeId.DekanewtonsPerSquareMeter, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.NewtonsPerSquareMillimeter, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.KilonewtonsPerSquareMeter, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.KipsPerSquareInch, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.KipsPerSquareFoot, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.KilogramsForcePerSquareMeter, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.TonnesForcePerSquareMeter, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.NewtonsPerSquareMeter, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.KilonewtonsPerSquareMillimeter, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.KilonewtonsPerSquareCentimeter, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.Pascals, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.Megapascals, m_DecimalPrec);
            m_UnitsPrec.Add(UnitTypeId.Bars, m_DecimalPrec);

            // Square feet and acres use the square-inch precision table, so their precision comes
            // from that table rather than from a square-foot one.
            m_UnitsPrec.Add(UnitTypeId.SquareFeet, m_DecimalSquareInchPrec);
            m_UnitsPrec.Add(UnitTypeId.SquareInches, m_DecimalSquareInchPrec);
            m_UnitsPrec.Add(UnitTypeId.SquareMeters, m_DecimalSquarePrec);
            m_UnitsPrec.Add(UnitTypeId.SquareCentimeters, m_DecimalSquarePrec);
            m_UnitsPrec.Add(UnitTypeId.SquareMillimeters, m_DecimalSquarePrec);
            m_UnitsPrec.Add(UnitTypeId.Acres, m_DecimalSquareInchPrec);
            m_UnitsPrec.Add(UnitTypeId.Hectares, m_DecimalSquarePrec);

            m_UnitsPrec.Add(UnitTypeId.CubicYards, m_DecimalCubicInchPrec);
            m_UnitsPrec.Add(UnitTypeId.CubicFeet, m_DecimalCubicInchPrec);
            m_UnitsPrec.Add(UnitTypeId.CubicInches, m_DecimalCubicInchPrec);
            m_UnitsPrec.Add(UnitTypeId.CubicMeters, m_DecimalCubicPrec);
            m_UnitsPrec.Add(UnitTypeId.CubicCentimeters, m_DecimalCubicPrec);
            m_UnitsPrec.Add(UnitTypeId.CubicMillimeters, m_DecimalCubicPrec);
            m_UnitsPrec.Add(UnitTypeId.Liters, m_DecimalCubicPrec);
            m_UnitsPrec.Add(UnitTypeId.UsGallons, m_DecimalCubicInchPrec);

            m_UnitsPrec.Add(UnitTypeId.FeetToTheFourthPower, m_DecimalFourthInchPrec);
            m_UnitsPrec.Add(UnitTypeId.InchesToTheFourthPower, m_DecimalFourthInchPrec);
            m_UnitsPrec.Add(UnitTypeId.MetersToTheFourthPower, m_DecimalFourthPrec);
            m_UnitsPrec.Add(UnitTypeId.CentimetersToTheFourthPower, m_DecimalFourthPrec);
            m_UnitsPrec.Add(UnitTypeId.MillimetersToTheFourthPower, m_DecimalFourthPrec);
        }
        /// <summary>
        /// Empties every table so FillUnits can run again without duplicate-key errors. The inner
        /// precision tables are the same instances that m_UnitsPrec points to, so clearing them and
        /// then m_UnitsPrec leaves no stale entries. Between Clear and the next FillUnits,
        /// GetUnitsSet returns only defaults.
        /// </summary>
        public static void Clear()
        {
            m_SystemUnit.Clear();
            m_SystemUnit_SectionModulus.Clear();
            m_SystRepr.Clear();
            m_FractionalInchPrec.Clear();
            m_ArchitecturalPrec.Clear();
            m_DecimalPrec.Clear();
            m_DecimalSquarePrec.Clear();
            m_DecimalSquareInchPrec.Clear();
            m_DecimalCubicPrec.Clear();
            m_DecimalCubicInchPrec.Clear();
            m_DecimalFourthPrec.Clear();
            m_DecimalFourthInchPrec.Clear();
            m_DecimalInchPrec.Clear();
            m_DecimalDegreePrec.Clear();
            m_DegreeMinutePrec.Clear();
            m_RadianPrec.Clear();
            m_GradPrec.Clear();
            m_UnitsPrec.Clear();
        }
    }
}

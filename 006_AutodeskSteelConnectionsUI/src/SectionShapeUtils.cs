/*
 * Describes section properties that steel connection rules can be conditioned on, and converts
 * between Revit and Advance Steel unit kinds. Each RuleApplicabilityPropDesc pairs an Advance
 * Steel property id with a display name and a Revit spec type. SUPPORTED_SECTION_SHAPES lists, for
 * each Revit section shape, which dimension descriptors apply to it. The static helpers translate
 * unit kinds in both directions, pick a fixed metric display unit for a spec, and decide whether a
 * spec may take negative values. All state is static and read-only after type initialization, so
 * no call order is required.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Structure.StructuralSections;
using Autodesk.SteelConnectionsUI.Properties;
using System.Collections.Generic;
using static Autodesk.AdvanceSteel.ApplicabilityRanges.RuleApplicabilityPropertyId;
using RuleApplicabilityPropertyId = Autodesk.AdvanceSteel.ApplicabilityRanges.RuleApplicabilityPropertyId;

namespace Autodesk.SteelConnectionsUI;

/// <summary>
/// Holds only static members: descriptor constants, the shape-to-properties table and stateless
/// conversion helpers.
/// </summary>
public class SectionShapeUtils
{
	/// <summary>
	/// Value type, so each copy taken from the lists below is independent of the stored element;
	/// the constructors all chain into the first one.
	/// </summary>
	public struct RuleApplicabilityPropDesc
	{
		/// <summary>
		/// Identifies the Advance Steel property that a rule condition tests.
		/// </summary>
		public RuleApplicabilityPropertyId PropId;
		/// <summary>
		/// Display label; empty when a constructor without a name is used.
		/// </summary>
		public string Name;

		/// <summary>
		/// Revit spec describing the value's kind (length, weight per length, and so on), not a
		/// concrete display unit; SpecTypeId.Custom marks a non-numeric or unitless property.
		/// </summary>
		public ForgeTypeId UnitType;

		/// <summary>
		/// Primary constructor; every other overload ends here after filling in defaults.
		/// </summary>
		public RuleApplicabilityPropDesc(
			RuleApplicabilityPropertyId propId, string name, ForgeTypeId unitTypeRvt)
		{
			PropId = propId;
			Name = name;
			UnitType = unitTypeRvt;
		}

		/// <summary>
		/// Converts the Advance Steel unit first, so an unmapped unit such as kNone is stored as
		/// SpecTypeId.Custom.
		/// </summary>
		public RuleApplicabilityPropDesc(
			RuleApplicabilityPropertyId propId, string name, Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType unitTypeAS) :
			this(propId, name, SectionShapeUtils.GetRevitUnitTypeFromSteelUnit(unitTypeAS))
		{ }

		/// <summary>
		/// Name-only descriptor; the unit defaults to SpecTypeId.Custom.
		/// </summary>
		public RuleApplicabilityPropDesc(
			RuleApplicabilityPropertyId propId, string name) :
			this(propId, name, SpecTypeId.Custom)
		{ }

		/// <summary>
		/// Unnamed descriptor with an explicit Revit spec; Name becomes string.Empty.
		/// </summary>
		public RuleApplicabilityPropDesc(
			RuleApplicabilityPropertyId propId, ForgeTypeId unitTypeRvt) :
			this(propId, string.Empty, unitTypeRvt)
		{ }

		/// <summary>
		/// Unnamed descriptor with an Advance Steel unit, converted through the overload at the
		/// top.
		/// </summary>
		public RuleApplicabilityPropDesc(
			RuleApplicabilityPropertyId propId, Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType unitTypeAS) :
			this(propId, string.Empty, unitTypeAS)
		{ }

		/// <summary>
		/// Id-only descriptor: empty name and Custom spec.
		/// </summary>
		public RuleApplicabilityPropDesc(
			RuleApplicabilityPropertyId propId) :
			this(propId, string.Empty, SpecTypeId.Custom)
		{ }
	}

	#region Section characteristics
	/// <summary>
	/// Built from the kRvtSymbol object kind and index 1 rather than a predefined id constant, and
	/// labelled with a literal string instead of a Resources entry.
	/// </summary>
	public static readonly RuleApplicabilityPropDesc CondSectionShapeProp = new(new RuleApplicabilityPropertyId(RuleApplicabilityPropertyId.eObjects.kRvtSymbol, 1), "Structural Section Shape", SpecTypeId.Custom);

	/// <summary>
	/// These three condition descriptors carry no name and the Custom spec, since material, section
	/// class and section name are textual rather than measured.
	/// </summary>
	public static readonly RuleApplicabilityPropDesc CondMaterialProp = new(RuleApplicabilityPropertyId.kMaterial_Name, SpecTypeId.Custom);
	public static readonly RuleApplicabilityPropDesc CondSectionFamilyProp = new(RuleApplicabilityPropertyId.kSection_Class, SpecTypeId.Custom);
	public static readonly RuleApplicabilityPropDesc CondSectionTypesProp = new(RuleApplicabilityPropertyId.kSection_Name, SpecTypeId.Custom);

	/// <summary>
	/// Key is the Revit section shape; value is the ordered list of measurable properties offered
	/// for it. Unknown gets just width and height as a fallback. Round shapes (Pipe and the round
	/// hollow sections) reuse kSection_Width but label it Diameter, and Angle has no thickness
	/// entries. Shapes without a key have no entry, so the indexer throws KeyNotFoundException for
	/// them while TryGetValue returns false. The dictionary and its lists stay mutable, so any
	/// change made by a caller affects every later reader.
	/// </summary>
	public static readonly Dictionary<StructuralSectionShape, List<RuleApplicabilityPropDesc>> SUPPORTED_SECTION_SHAPES = new()
		{
			{ StructuralSectionShape.Unknown, [new(kSection_Width, Resources.RvtExtString_Width, SpecTypeId.Length), new(kSection_Height, Resources.RvtExtString_Height, SpecTypeId.Length)] },
			{ StructuralSectionShape.WideFlangeTaperWeb, [new(kSection_Width, Resources.RvtExtString_Width, SpecTypeId.Length), new(kSection_Height, Resources.RvtExtString_Height, SpecTypeId.Length), new(kSection_FlangeThickness, Resources.RvtExtString_FlangeThickness, SpecTypeId.Length), new(kSection_WebThickness, Resources.RvtExtString_WebThickness, SpecTypeId.Length), new(kSection_Weight, Resources.RvtExtString_NominalWeight, SpecTypeId.WeightPerUnitLength)] },
			{ StructuralSectionShape.WTShapes, [new(kSection_Width, Resources.RvtExtString_Width, SpecTypeId.Length), new(kSection_Height, Resources.RvtExtString_Height, SpecTypeId.Length), new(kSection_FlangeThickness, Resources.RvtExtString_FlangeThickness, SpecTypeId.Length), new(kSection_WebThickness, Resources.RvtExtString_WebThickness, SpecTypeId.Length), new(kSection_Weight, Resources.RvtExtString_NominalWeight, SpecTypeId.WeightPerUnitLength)] },
			{ StructuralSectionShape.MShapes, [new(kSection_Width, Resources.RvtExtString_Width, SpecTypeId.Length), new(kSection_Height, Resources.RvtExtString_Height, SpecTypeId.Length), new(kSection_FlangeThickness, Resources.RvtExtString_FlangeThickness, SpecTypeId.Length), new(kSection_WebThickness, Resources.RvtExtString_WebThickness, SpecTypeId.Length), new(kSection_Weight, Resources.RvtExtString_NominalWeight, SpecTypeId.WeightPerUnitLength) ] },
			{ StructuralSectionShape.SShapes, [new(kSection_Width, Resources.RvtExtString_Width, SpecTypeId.Length), new(kSection_Height, Resources.RvtExtString_Height, SpecTypeId.Length), new(kSection_FlangeThickness, Resources.RvtExtString_FlangeThickness, SpecTypeId.Length), new(kSection_WebThickness, Resources.RvtExtString_WebThickness, SpecTypeId.Length), new(kSection_Weight, Resources.RvtExtString_NominalWeight, SpecTypeId.WeightPerUnitLength) ] },
			{ StructuralSectionShape.TappingBoltSStructural, [new(kSection_Width, Resources.RvtExtString_Width, SpecTypeId.Length), new(kSection_Height, Resources.RvtExtString_Height, SpecTypeId.Length), new(kSection_FlangeThickness, Resources.RvtExtString_FlangeThickness, SpecTypeId.Length), new(kSection_WebThickness, Resources.RvtExtString_WebThickness, SpecTypeId.Length), new(kSection_Weight, Resources.RvtExtString_NominalWeight, SpecTypeId.WeightPerUnitLength) ] },
			{ StructuralSectionShape.HP, [new(kSection_Width, Resources.RvtExtString_Width, SpecTypeId.Length), new(kSection_Height, Resources.RvtExtString_Height, SpecTypeId.Length), new(kSection_FlangeThickness, Resources.RvtExtString_FlangeThickness, SpecTypeId.Length), new(kSection_WebThickness, Resources.RvtExtString_WebThickness, SpecTypeId.Length), new(kSection_Weight, Resources.RvtExtString_NominalWeight, SpecTypeId.WeightPerUnitLength) ] },
			{ StructuralSectionShape.Channel, [new(kSection_Width, Resources.RvtExtString_Width, SpecTypeId.Length), new(kSection_Height, Resources.RvtExtString_Height, SpecTypeId.Length), new(kSection_FlangeThickness, Resources.RvtExtString_FlangeThickness, SpecTypeId.Length), new(kSection_WebThickness, Resources.RvtExtString_WebThickness, SpecTypeId.Length), new(kSection_Weight, Resources.RvtExtString_NominalWeight, SpecTypeId.WeightPerUnitLength) ] },
			{ StructuralSectionShape.MiscChannels, [new(kSection_Width, Resources.RvtExtString_Width, SpecTypeId.Length), new(kSection_Height, Resources.RvtExtString_Height, SpecTypeId.Length), new(kSection_FlangeThickness, Resources.RvtExtString_FlangeThickness, SpecTypeId.Length), new(kSection_WebThickness, Resources.RvtExtString_WebThickness, SpecTypeId.Length), new(kSection_Weight, Resources.RvtExtString_NominalWeight, SpecTypeId.WeightPerUnitLength) ] },
			{ StructuralSectionShape.ChannelParallelFlange, [new(kSection_Width, Resources.RvtExtString_Width, SpecTypeId.Length), new(kSection_Height, Resources.RvtExtString_Height, SpecTypeId.Length), new(kSection_FlangeThickness, Resources.RvtExtString_FlangeThickness, SpecTypeId.Length), new(kSection_WebThickness, Resources.RvtExtString_WebThickness, SpecTypeId.Length), new(kSection_Weight, Resources.RvtExtString_NominalWeight, SpecTypeId.WeightPerUnitLength) ] },
			{ StructuralSectionShape.Angle, [new(kSection_Width, Resources.RvtExtString_Width, SpecTypeId.Length), new(kSection_Height, Resources.RvtExtString_Height, SpecTypeId.Length),  new(kSection_Weight, Resources.RvtExtString_NominalWeight, SpecTypeId.WeightPerUnitLength) ] },
			{ StructuralSectionShape.Pipe, [new(kSection_Width, Resources.RvtExtString_Diameter, SpecTypeId.Length), new(kSection_Weight, Resources.RvtExtString_NominalWeight, SpecTypeId.WeightPerUnitLength) ] },
			{ StructuralSectionShape.HSSRoundHollowSection, [new(kSection_Width, Resources.RvtExtString_Diameter, SpecTypeId.Length), new(kSection_HallowWallThickness, Resources.RvtExtString_WallNominalThickness, SpecTypeId.Length), new(kSection_Weight, Resources.RvtExtString_NominalWeight, SpecTypeId.WeightPerUnitLength) ] },
			{ StructuralSectionShape.HSSRectangularHollowSection, [new(kSection_Width, Resources.RvtExtString_Width, SpecTypeId.Length), new(kSection_Height, Resources.RvtExtString_Height, SpecTypeId.Length), new(kSection_HallowWallThickness, Resources.RvtExtString_WallNominalThickness, SpecTypeId.Length), new(kSection_Weight, Resources.RvtExtString_NominalWeight, SpecTypeId.WeightPerUnitLength) ] },
			{ StructuralSectionShape.HSSPipeHollowSection, [new(kSection_Width, Resources.RvtExtString_Diameter, SpecTypeId.Length), new(kSection_HallowWallThickness, Resources.RvtExtString_WallNominalThickness, SpecTypeId.Length), new(kSection_Weight, Resources.RvtExtString_NominalWeight, SpecTypeId.WeightPerUnitLength) ] },
		};
	#endregion


	#region Static utility functions
	/// <summary>
	/// Returns false for wood, concrete and precast concrete families whatever the symbol supports;
	/// any other material type falls through to the symbol's own check.
	/// </summary>
	internal static bool IsStructuralSection(FamilySymbol familyInstance)
	{
		// Reads the material from the owning Family, not from the symbol, so every symbol of one
		// family gets the same answer here.
		switch (familyInstance.Family.StructuralMaterialType)
		{
			case StructuralMaterialType.Wood:
			case StructuralMaterialType.Concrete:
			case StructuralMaterialType.PrecastConcrete:
				return false;
		}

		// For the remaining materials the result depends only on whether Revit allows a structural
		// section on this symbol.
		return familyInstance.CanHaveStructuralSection();
	}

	/// <summary>
	/// One-to-one map from Advance Steel unit kinds to Revit specs; for example kLinearWeight gives
	/// SpecTypeId.WeightPerUnitLength. Any kind not listed, including kNone, gives
	/// SpecTypeId.Custom.
	/// </summary>
	public static ForgeTypeId GetRevitUnitTypeFromSteelUnit(
		Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType steelUnit) =>
		steelUnit switch
		{
			Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kLength => SpecTypeId.Length,
			Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kAngle => SpecTypeId.Angle,
			Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kWeight => SpecTypeId.Weight,
			Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kArea => SpecTypeId.Area,
			Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kVolume => SpecTypeId.Volume,
			Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kForce => SpecTypeId.Force,
			Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kMoment => SpecTypeId.Moment,
			Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kLinearWeight => SpecTypeId.WeightPerUnitLength,
			Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kStress => SpecTypeId.Stress,
			Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kSectionModulus => SpecTypeId.SectionModulus,
			Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kMomentOfInertia => SpecTypeId.MomentOfInertia,
			_ => SpecTypeId.Custom,
		};

	/// <summary>
	/// Inverse of GetRevitUnitTypeFromSteelUnit, compared by TypeId string because separately
	/// obtained ForgeTypeId objects need not be the same instance. The switch value is only matched
	/// through guards, so the order of arms decides ties. Custom and any unlisted spec give kNone,
	/// which maps back to Custom, so the round trip is stable. A null argument throws when TypeId
	/// is read.
	/// </summary>
	public static Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType GetSteelUnitFromRevitUnitType(
		ForgeTypeId rvtUnit) =>
		rvtUnit.TypeId switch
		{
			_ when rvtUnit.TypeId == SpecTypeId.Length.TypeId => Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kLength,
			_ when rvtUnit.TypeId == SpecTypeId.Angle.TypeId => Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kAngle,
			_ when rvtUnit.TypeId == SpecTypeId.Weight.TypeId => Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kWeight,
			_ when rvtUnit.TypeId == SpecTypeId.Area.TypeId => Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kArea,
			_ when rvtUnit.TypeId == SpecTypeId.Volume.TypeId => Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kVolume,
			_ when rvtUnit.TypeId == SpecTypeId.Force.TypeId => Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kForce,
			_ when rvtUnit.TypeId == SpecTypeId.Moment.TypeId => Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kMoment,
			_ when rvtUnit.TypeId == SpecTypeId.WeightPerUnitLength.TypeId => Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kLinearWeight,
			_ when rvtUnit.TypeId == SpecTypeId.Stress.TypeId => Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kStress,
			_ when rvtUnit.TypeId == SpecTypeId.SectionModulus.TypeId => Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kSectionModulus,
			_ when rvtUnit.TypeId == SpecTypeId.MomentOfInertia.TypeId => Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kMomentOfInertia,
			_ => Autodesk.AdvanceSteel.DotNetRoots.Units.Unit.eUnitType.kNone
		};

	/// <summary>
	/// Picks a fixed metric unit for each spec so values can be shown independently of the
	/// project's unit settings; for example Length gives Millimeters and Stress gives kilonewtons
	/// per square millimetre. SectionModulus and Volume both give CubicMillimeters. An unlisted
	/// spec, including Custom, is returned unchanged, so the result is then a spec rather than a
	/// unit.
	/// </summary>
	public static ForgeTypeId GetInvariantUnitTypeFor(ForgeTypeId genericType) =>
		genericType.TypeId switch
		{
			_ when genericType.TypeId == SpecTypeId.Length.TypeId => UnitTypeId.Millimeters,
			_ when genericType.TypeId == SpecTypeId.Angle.TypeId => UnitTypeId.Degrees,
			_ when genericType.TypeId == SpecTypeId.Weight.TypeId => UnitTypeId.Kilograms,
			_ when genericType.TypeId == SpecTypeId.Area.TypeId => UnitTypeId.SquareMillimeters,
			_ when genericType.TypeId == SpecTypeId.Volume.TypeId => UnitTypeId.CubicMillimeters,
			_ when genericType.TypeId == SpecTypeId.Force.TypeId => UnitTypeId.Kilonewtons,
			_ when genericType.TypeId == SpecTypeId.Moment.TypeId => UnitTypeId.KilonewtonMeters,
			_ when genericType.TypeId == SpecTypeId.WeightPerUnitLength.TypeId => UnitTypeId.KilogramsPerMeter,
			_ when genericType.TypeId == SpecTypeId.Stress.TypeId => UnitTypeId.KilonewtonsPerSquareMillimeter,
			_ when genericType.TypeId == SpecTypeId.SectionModulus.TypeId => UnitTypeId.CubicMillimeters,
			_ when genericType.TypeId == SpecTypeId.MomentOfInertia.TypeId => UnitTypeId.MillimetersToTheFourthPower,
			_ => genericType
		};

	/// <summary>
	/// Three-way answer: null when no spec is given, false for quantities that must be
	/// non-negative, true otherwise.
	/// </summary>
	public static bool? AllowsNegativeValues(ForgeTypeId genericType)
	{
		if (genericType is null)
			return null;

		// The non-negative group is length, weight, area, volume, weight per length, stress,
		// section modulus and moment of inertia, all matched by TypeId string.
		if (genericType.TypeId == SpecTypeId.Length.TypeId ||
			genericType.TypeId == SpecTypeId.Weight.TypeId ||
			genericType.TypeId == SpecTypeId.Area.TypeId ||
			genericType.TypeId == SpecTypeId.Volume.TypeId ||
			genericType.TypeId == SpecTypeId.WeightPerUnitLength.TypeId ||
			genericType.TypeId == SpecTypeId.Stress.TypeId ||
			genericType.TypeId == SpecTypeId.SectionModulus.TypeId ||
			genericType.TypeId == SpecTypeId.MomentOfInertia.TypeId)
			return false;

		// Reached for Angle, Force, Moment, Custom and any other spec, so these accept negative
		// input.
		return true;
	}

	#endregion
}

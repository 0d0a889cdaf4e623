// Stand-in for the steel modelling libraries: which property of which input object a range of applicability tests (object, property group, subgroup, property).
namespace Autodesk.AdvanceSteel.ApplicabilityRanges
{
    /// <summary>
    /// Names a tested property by object, group, subgroup and property. The static fields cover
    /// section, material and load properties, each on Element with its enum value as subgroup and
    /// property 0. GetName turns group and subgroup into text: kSection_Width gives Section_Width
    /// and kFx gives Fx, while any other group joins the object's name and the three numbers with
    /// underscores. Equality compares all four parts, so separately built ids with the same parts
    /// match, and == counts two nulls as equal.
    /// </summary>
    public class RuleApplicabilityPropertyId
    {
        public enum eObjects { Element = 0, kRvtSymbol = 1 }

        public enum ePropertyGroup { Beam = 1, Section = 2, Material = 3, Load = 4 }

        public enum eBeamProperties { kBeam = 1 }

        public enum eSectionShapeProperties { kShape = 1, kName, kClass, kWeight, kWidth, kHeight, kWebThickness, kFlangeThickness, kHallowWallThickness }

        public enum eMaterialProperties { kName = 1, kE, kFu, kFy }

        public enum eLoadProperties { kFx = 1, kFy, kFz, kMx, kMy, kMz }

        public static readonly RuleApplicabilityPropertyId kSection_Shape = Section(eSectionShapeProperties.kShape);
        public static readonly RuleApplicabilityPropertyId kSection_Name = Section(eSectionShapeProperties.kName);
        public static readonly RuleApplicabilityPropertyId kSection_Class = Section(eSectionShapeProperties.kClass);
        public static readonly RuleApplicabilityPropertyId kSection_Weight = Section(eSectionShapeProperties.kWeight);
        public static readonly RuleApplicabilityPropertyId kSection_Width = Section(eSectionShapeProperties.kWidth);
        public static readonly RuleApplicabilityPropertyId kSection_Height = Section(eSectionShapeProperties.kHeight);
        public static readonly RuleApplicabilityPropertyId kSection_WebThickness = Section(eSectionShapeProperties.kWebThickness);
        public static readonly RuleApplicabilityPropertyId kSection_FlangeThickness = Section(eSectionShapeProperties.kFlangeThickness);
        public static readonly RuleApplicabilityPropertyId kSection_HallowWallThickness = Section(eSectionShapeProperties.kHallowWallThickness);
        public static readonly RuleApplicabilityPropertyId kMaterial_Name = Material(eMaterialProperties.kName);
        public static readonly RuleApplicabilityPropertyId kMaterial_E = Material(eMaterialProperties.kE);
        public static readonly RuleApplicabilityPropertyId kMaterial_Fu = Material(eMaterialProperties.kFu);
        public static readonly RuleApplicabilityPropertyId kMaterial_Fy = Material(eMaterialProperties.kFy);
        public static readonly RuleApplicabilityPropertyId kFx = Load(eLoadProperties.kFx);
        public static readonly RuleApplicabilityPropertyId kFy = Load(eLoadProperties.kFy);
        public static readonly RuleApplicabilityPropertyId kFz = Load(eLoadProperties.kFz);
        public static readonly RuleApplicabilityPropertyId kMx = Load(eLoadProperties.kMx);
        public static readonly RuleApplicabilityPropertyId kMy = Load(eLoadProperties.kMy);
        public static readonly RuleApplicabilityPropertyId kMz = Load(eLoadProperties.kMz);

        public eObjects Object { get; }
        public int ObjectPropertyGroup { get; }
        public int ObjectPropertySubGroup { get; }
        public int ObjectProperty { get; }

        public RuleApplicabilityPropertyId(eObjects obj, int objectProperty) : this(obj, 0, 0, objectProperty) { }

        public RuleApplicabilityPropertyId(eObjects obj, int objectPropertyGroup, int objectPropertySubGroup, int objectProperty)
        {
            Object = obj;
            ObjectPropertyGroup = objectPropertyGroup;
            ObjectPropertySubGroup = objectPropertySubGroup;
            ObjectProperty = objectProperty;
        }

        private static RuleApplicabilityPropertyId Section(eSectionShapeProperties p) => new RuleApplicabilityPropertyId(eObjects.Element, (int)ePropertyGroup.Section, (int)p, 0);
        private static RuleApplicabilityPropertyId Material(eMaterialProperties p) => new RuleApplicabilityPropertyId(eObjects.Element, (int)ePropertyGroup.Material, (int)p, 0);
        private static RuleApplicabilityPropertyId Load(eLoadProperties p) => new RuleApplicabilityPropertyId(eObjects.Element, (int)ePropertyGroup.Load, (int)p, 0);

        /// <summary>The property's name: group and subgroup, as the steel library's enums name them.</summary>
        public static string GetName(RuleApplicabilityPropertyId id)
        {
            if (id == null) return null;
            switch ((ePropertyGroup)id.ObjectPropertyGroup)
            {
                case ePropertyGroup.Section: return "Section_" + ((eSectionShapeProperties)id.ObjectPropertySubGroup).ToString().TrimStart('k');
                case ePropertyGroup.Material: return "Material_" + ((eMaterialProperties)id.ObjectPropertySubGroup).ToString().TrimStart('k');
                case ePropertyGroup.Load: return ((eLoadProperties)id.ObjectPropertySubGroup).ToString().TrimStart('k');
                default: return string.Join("_", id.Object, id.ObjectPropertyGroup, id.ObjectPropertySubGroup, id.ObjectProperty);
            }
        }

        public override bool Equals(object obj)
        {
            return obj is RuleApplicabilityPropertyId other && other.Object == Object && other.ObjectPropertyGroup == ObjectPropertyGroup
                && other.ObjectPropertySubGroup == ObjectPropertySubGroup && other.ObjectProperty == ObjectProperty;
        }

        public override int GetHashCode() => ((((int)Object * 31 + ObjectPropertyGroup) * 31 + ObjectPropertySubGroup) * 31) + ObjectProperty;

        public static bool operator ==(RuleApplicabilityPropertyId a, RuleApplicabilityPropertyId b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));

        public static bool operator !=(RuleApplicabilityPropertyId a, RuleApplicabilityPropertyId b) => !(a == b);
    }
}

/*
 * Builds the custom-field properties used for bending details in a document and can fill them with
 * defaults: the Lines category as line style, a dimension type per style, and fixed offsets.
 * Default dimension types come from scanning the document's dimension types for one of the wanted
 * style and taking the first of its similar types. Offsets are millimetre constants converted to
 * Revit internal units.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace ReinforcementUtilities
{
    public static class BendingDetailPropertiesWrapper
    {
        public static BendingDetailCustomFieldProperties CreateBBDProperties(Document doc, bool initializeValues)
        {
            BendingDetailCustomFieldProperties bbdProperties = new BendingDetailCustomFieldProperties(doc);

            // Defaults are applied only when asked; otherwise the object is returned as its
            // constructor left it.
            if (initializeValues) // Set to some default values
            {
                bbdProperties.LineStyleId = GetDefaultLineStyleId(doc);
                bbdProperties.SegmentLengthDimensionTypeId =
                    GetDefaultDimTypeId(doc, DimensionStyleType.Linear);
                bbdProperties.SegmentLengthDimensionsOffset =
                    GetSegLengthDefaultDimOffset();
                // The angular offset uses the 5 mm default, while segment lengths use the 2 mm
                // one.
                bbdProperties.AngularDimensionTypeId = GetDefaultDimTypeId(doc, DimensionStyleType.Angular);
                bbdProperties.AngularDimensionsOffset =
                    GetDefaultDimOffset();
                bbdProperties.RadialDimensionTypeId = GetDefaultDimTypeId(doc, DimensionStyleType.Radial);
                bbdProperties.DiameterDimensionTypeId = GetDefaultDimTypeId(doc, DimensionStyleType.Diameter);
            }

            return bbdProperties;
        }

        public static string validateBBDProperties(BendingDetailCustomFieldProperties bbdProperties,
            ViewSchedule schedule)
        {
            return bbdProperties.ValidateProperties(schedule);
        }

        public static IList<ElementId> GetAvailableDiemsnionTypes(this Document document,
            DimensionStyleType dimStyleType)
        {
            DimensionStyleType dimStyleTypeToUse = dimStyleType;
            // Aligned requests are served with linear dimension types, since both are looked up as
            // Linear.
            if (dimStyleType == DimensionStyleType.Aligned)
                dimStyleTypeToUse = DimensionStyleType.Linear;

            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(DimensionType));
            IList<Element> allDimensionTypes = collector.ToElements();
            // The scan stops at the first type of the wanted style whose similar-types list is
            // non-empty, and returns that list rather than every matching type.
            foreach (Element el in allDimensionTypes)
            {
                DimensionType dt = el as DimensionType;
                if (dt.StyleType == dimStyleTypeToUse)
                {
                    IList<ElementId> availableDimTypes = dt.GetSimilarTypes() as IList<ElementId>;
                    if (availableDimTypes.Count > 0)
                    {
                        return (availableDimTypes);
                    }
                }
            }

            // Null here means no dimension type of that style yielded any similar types.
            return null;
        }

        public static ElementId GetDefaultDimTypeId(Document doc, DimensionStyleType type)
        {
            IList<ElementId> availableDimTypes = GetAvailableDiemsnionTypes(doc, type);

            if (availableDimTypes != null && availableDimTypes.Count > 0)
            {
                // The default is simply the first id in the order the similar-types list gives.
                return availableDimTypes[0];
            }

            // Callers get InvalidElementId instead of null when nothing was found.
            return ElementId.InvalidElementId;
        }

        public static double GetDefaultDimOffset()
        {
            double defaultDimOffset = 5.0; // mm
            // Internal length units are feet, so 5 mm becomes 5 / 304.8 ≈ 0.0164.
            return UnitUtils.ConvertToInternalUnits(defaultDimOffset, UnitTypeId.Millimeters);
        }

        public static double GetSegLengthDefaultDimOffset()
        {
            double defaultDimOffset = 2.0; // mm
            return UnitUtils.ConvertToInternalUnits(defaultDimOffset, UnitTypeId.Millimeters);
        }

        /// <summary>
        /// This 4 mm arc-length offset is not applied by CreateBBDProperties.
        /// </summary>
        public static double GetArcLengthDefaultDimOffset()
        {
            double defaultDimOffset = 4.0; // mm
            return UnitUtils.ConvertToInternalUnits(defaultDimOffset, UnitTypeId.Millimeters);
        }

        public static ElementId GetDefaultLineStyleId(Document document)
        {
            // The category id itself is used as the line style id.
            Category lineCat = Category.GetCategory(document, BuiltInCategory.OST_Lines);
            return lineCat.Id;
        }
    };
}

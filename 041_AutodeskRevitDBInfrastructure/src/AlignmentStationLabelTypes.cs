using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Infrastructure
{

    /// <summary>
    /// Utility class for station label types
    /// </summary>
    internal static class AlignmentStationLabelTypes
    {
        /// <summary>
        /// Upper bound on rename attempts, so duplicating a type stops after 100 tries instead of
        /// looping while names keep colliding.
        /// </summary>
        static private readonly int MAX_DUPLICATE_REPEAT = 100;

        /// <summary>
        /// Gets the default spot dimension type for labels of type AlignmentStationLabelSet
        /// </summary>
        /// <param name="doc">Document owning the element</param>
        /// <param name="typeToDuplicate">TypeToDuplicate</param>
        /// <returns>The id of the default type</returns>
        internal static ElementId GetDefaultLabelSetType(Document doc, out SpotDimensionType typeToDuplicate)
        {
            // Scans every spot dimension type in the document; the first type that already meets
            // the label set rules wins, in collector order.
            FilteredElementCollector collector = new FilteredElementCollector(doc).OfClass(typeof(SpotDimensionType));

            typeToDuplicate = null;

            IEnumerable<SpotDimensionType> types = collector.ToElements().Cast<SpotDimensionType>();

            foreach (SpotDimensionType type in types)
            {
                if (AlignmentStationLabel.IsValidType(type))
                {
                    // Remembers the first stationing type seen, even one that fails the set rules,
                    // so a caller can copy its settings when no usable set type exists.
                    if (null == typeToDuplicate)
                    {
                        typeToDuplicate = type;
                    }

                    if (IsValidAlignmentStationLabelSetsType(type))
                    {
                        return type.Id;
                    }
                }
            }

            // Returns InvalidElementId when nothing qualifies; typeToDuplicate may still be set,
            // or stay null when the document has no stationing type at all.
            return ElementId.InvalidElementId;
        }

        /// <summary>
        /// Gets the default spot dimension type for labels of type AlignmentStationLabelSet
        /// </summary>
        /// <param name="document">Document owning the element</param>
        /// <returns>The id of the default type</returns>
        internal static ElementId GetOrCreateDefaultLabelSetType(Document document)
        {
            ElementId typeId = GetDefaultLabelSetType(document, out SpotDimensionType typeToDuplicate);

            if (typeId != ElementId.InvalidElementId)
                return typeId;

            // Only reached when no type qualifies; the stationing type found during the scan
            // becomes the base for the new one.
            return CreateLabelSetType(document, typeToDuplicate);
        }

        /// <summary>
        /// Creates a new spot dimension type for labels of type AlignmentStationLabelSet
        /// </summary>
        /// <param name="document">Document to manage the type</param>
        /// <param name="typeToDuplicate">The type to duplicate as the base the new type (optional)</param>
        /// <returns>The id of the new type</returns>
        internal static ElementId CreateLabelSetType(Document document, SpotDimensionType typeToDuplicate = null)
        {
            if (null == typeToDuplicate)
            {
                // Falls back to the same scan GetDefaultLabelSetType uses; if the document has no
                // stationing type, nothing can be duplicated and InvalidElementId is returned.
                GetDefaultLabelSetType(document, out typeToDuplicate);
            }

            if (null != typeToDuplicate)
            {
                // The pattern match also covers a null result after every candidate name was
                // taken.
                if (DuplicateWithUniqueName(typeToDuplicate, Autodesk.Revit.DB.Infrastructure.Properties.Resources.AlignmentStationLabelSetTypeDefaultName) is SpotDimensionType type)
                {
                    // These values match what IsValidAlignmentStationLabelSetsType checks: plus
                    // sign, leading zero and show indication set to 1, and a heavy end tick
                    // arrowhead that passes the arrowhead check.
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_TEXT_AS_PLUS_SIGN).Set(1);
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_USE_HUNDREDS).Set(1);
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_USE_LEADING_ZERO).Set(1);
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_USE_THOUSANDS).Set(2);
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_SHOW_INDICATION).Set(1);
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_HIDE_WHEN_NO_VALUE).Set(0);
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_TEXT_ABOVE).Set(0);
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_TEXT_AS_BELOW).Set(0);
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_STATION_INDICATION_TEXT).Set(Autodesk.Revit.DB.Infrastructure.Properties.Resources.AlignmentStationLabel_StationIndication);
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_IF_APPLICABLE_ADD_STATION_EQU_TOKEN).Set(0);
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_SIGNIFICANT_FIGURES).Set(0);
                    // Cleared first, then set again below once the arrowhead type has been found
                    // or created.
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_USE_HEAVYEND_TICK_ARROWHEAD_TYPE).Set(ElementId.InvalidElementId);
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_THICK_LINE_WEIGHT).Set(1);
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_USE_HEAVYEND_TICK).Set(7);
                    // Can create a second new type in the same transaction; if that fails it sets
                    // InvalidElementId, and the new label type will then not count as recommended
                    // for sets.
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_USE_HEAVYEND_TICK_ARROWHEAD_TYPE).Set(GetOrCreateHeavyEndTickMarkArrowType(document));
                    type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_TEXT_BOX).Set(0);
                    return type.Id;
                }
            }

            return ElementId.InvalidElementId;
        }

        /// <summary>
        /// Gets the in session default station label type id
        /// </summary>
        /// <param name="doc">Document owning the element</param>
        /// <returns>The in session default type id</returns>
        internal static ElementId GetInSessionDefaultAlignmentStationLabelSetsType(Document doc)
        {
            return InSessionDefaultType.Get(doc);
        }

        /// <summary>
        /// Sets the in session default station label type id
        /// </summary>
        /// <param name="doc">Document owning the element</param>
        /// <param name="newTypeId">The new id of the default type</param>
        /// <returns>True if operation succeded</returns>
        internal static bool SetInSessionDefaultAlignmentStationLabelSetsType(Document doc, ElementId newTypeId)
        {
            if (AlignmentStationLabel.IsValidType(doc.GetElement(newTypeId)))
            {
                InSessionDefaultType.Set(doc, newTypeId);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Duplicate an elemet type with a unique name
        /// </summary>
        /// <param name="toDuplicate">The type to duplicate</param>
        /// <param name="initialName">The initial name to try when duplicating</param>
        /// <returns>The new type duplicated</returns>
        private static ElementType DuplicateWithUniqueName(ElementType toDuplicate, string initialName)
        {
            if (null != toDuplicate)
            {
                string baseName = initialName;
                // Tries initialName first, then "initialName 1" up to "initialName 99"; the last
                // pass of the loop computes "initialName 100" but never tries it.
                for (int index = 1; index <= MAX_DUPLICATE_REPEAT; ++index)
                {
                    try
                    {
                        return toDuplicate.Duplicate(baseName);
                    }
                    catch (Autodesk.Revit.Exceptions.ArgumentException)
                    {
                        // Duplicate throws ArgumentException for a name already in use, so each
                        // failure moves on to the next numbered name.
                        baseName = $"{initialName} {index}";
                    }
                }
            }

            // Also returned when toDuplicate is null.
            return null;
        }

        /// <summary>
        /// Gets or creates a default type for creating a heavy end tick mark style
        /// </summary>
        /// <param name="doc">Document to manage the type</param>
        /// <returns>The new type id</returns>
        private static ElementId GetOrCreateHeavyEndTickMarkArrowType(Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc).OfClass(typeof(ElementType));

            ElementType typeToDuplicate = null;

            foreach (ElementType ele in collector.ToElements().Cast<ElementType>())
            {
                // Only arrowhead types carry this parameter, so a non-null value marks the element
                // as one that can serve as a base for the new tick type.
                Parameter param = ele.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.DIM_TICK_ARROW_HEAD_STYLE);
                if (null != param)
                {
                    if (null == typeToDuplicate)
                    {
                        typeToDuplicate = ele;
                    }

                    // The arrowhead type itself is checked.
                    if (IsValidHeavyEndTickMarkArrowType(doc, ele.Id))
                        return ele.Id;
                }
            }

            // Create a new type
            // There are no hosted arrowheads with usage "Heavy end tick mark". This type should be visible in the ui.
            if (DuplicateWithUniqueName(typeToDuplicate, Autodesk.Revit.DB.Infrastructure.Properties.Resources.HeavyEndTickMarkArrowHeadTypeDefaultName) is ElementType newType)
            {
                // A quarter inch in feet: 0.25 / 12 = 0.0104166...
                const double quarterInTick = 0.010416666666666666;

                // Style 7 together with UI visibility 1 is exactly the pair
                // IsValidHeavyEndTickMarkArrowType requires.
                newType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.DIM_TICK_ARROW_HEAD_STYLE).Set(7);
                newType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.HOSTED_ARROW_HEAD_IS_VISIBLE_IN_UI).Set(1);
                newType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.DIM_TICK_MARK_BEHAVIOUR).Set(7);
                newType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.HOSTED_ARROW_HEAD_PLOTTED_SIZE).Set(quarterInTick);
                return newType.Id;
            }

            return ElementId.InvalidElementId;
        }

        /// <summary>
        /// Validates that the specified arrow head id is valid
        /// </summary>
        /// <param name="doc">Document owning the element</param>
        /// <param name="id">Arrow head id</param>
        /// <returns>True if arrow head type id is valid</returns>
        private static bool IsValidHeavyEndTickMarkArrowType(Document doc, ElementId id)
        {
            if (doc.GetElement(id) is ElementType arrowHeadType &&
               (arrowHeadType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.DIM_TICK_ARROW_HEAD_STYLE)?.AsInteger() ?? -1) == 7 &&
               (arrowHeadType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.HOSTED_ARROW_HEAD_IS_VISIBLE_IN_UI)?.AsInteger() ?? 0) == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Validates that the parameter is a valid type for an AlignmentStationLabel
        /// </summary>
        /// <param name="type">The element to evaluate</param>
        /// <returns>True if type is a SpotElevSymbolType of style ALIGNMENT_STATIONING</returns>
        internal static bool IsValidAlignmentStationLabelType(Element type)
        {
            return (type is SpotDimensionType) && ((type as SpotDimensionType).StyleType == Autodesk.Revit.DB.DimensionStyleType.AlignmentStationing);
        }

        /// <summary>
        /// Validates that the parameter is a valid recommended type for an AlignmentStationLabelSet
        /// </summary>
        /// <param name="type">The element to evaluate</param>
        /// <returns>True if type is a valid recommended type for an AlignmentStationLabelSet</returns>
        internal static bool IsValidAlignmentStationLabelSetsType(Element type)
        {
            if (IsValidAlignmentStationLabelType(type))
            {
                // Every one of these conditions must hold; a missing parameter reads as 0 and
                // makes the type not recommended.
                if ((type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_TEXT_AS_PLUS_SIGN)?.AsInteger() ?? 0) == 1)
                {
                    if ((type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_USE_LEADING_ZERO)?.AsInteger() ?? 0) == 1)
                    {
                        if ((type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_SHOW_INDICATION)?.AsInteger() ?? 0) == 1)
                        {
                            return IsValidHeavyEndTickMarkArrowType(type.Document, type.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_ELEV_STYLE_ALIGNMENT_STATION_USE_HEAVYEND_TICK_ARROWHEAD_TYPE)?.AsElementId() ?? ElementId.InvalidElementId);
                        }
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Utility class for managing DefaultType for SpotDimensionLabels generated by ALIGNMENT_STATIONING option
    /// </summary>
    internal static class InSessionDefaultType
    {
        /// <summary>
        /// Keyed by Document instance and never cleared here, so entries stay for the whole
        /// session, even for documents that are closed.
        /// </summary>
        internal static Dictionary<Document, ElementId> s_InSessionDefaultTypes = new Dictionary<Document, ElementId>();

        /// <summary>
        /// Sets the in session default station label type id
        /// </summary>
        /// <param name="doc">Document owning the element</param>
        /// <param name="id">The element id of the new default type</param>
        internal static void Set(Document doc, ElementId id)
        {
            // Remove before Add so that Set replaces an existing entry instead of throwing on a
            // duplicate key.
            s_InSessionDefaultTypes.Remove(doc);
            s_InSessionDefaultTypes.Add(doc, id);
        }

        /// <summary>
        /// Gets the in session default station label type id
        /// </summary>
        /// <param name="doc">Document owning the element</param>
        /// <returns>The in session default type id</returns>
        internal static ElementId Get(Document doc)
        {
            if (s_InSessionDefaultTypes.ContainsKey(doc))
            {
                return s_InSessionDefaultTypes[doc];
            }

            return ElementId.InvalidElementId;
        }
    }
}

using Autodesk.Revit.DB;

using System;
using System.Collections.Generic;
using System.Linq;

using Res = Autodesk.Revit.DB.Infrastructure.Properties.Resources;

namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    /// Represents an AlignmentStationLabel. Valid only for SpotDimension fields
    /// </summary>
    public class AlignmentStationLabel
    {
        /// <summary>
        /// Document containing this AlignmentStationLabel
        /// </summary>
        private Document Document { get; set; }

        /// <summary>
        /// SpotDimension instance represented by this AlignmentStationLabel
        /// </summary>
        public Element Element
        {
            get
            {
                return Document?.GetElement(Id);
            }
        }

        /// <summary>
        /// SpotDimension Station value
        /// </summary>
        public double Station
        {
            get
            {
                if (!IsValid())
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException("Invalid alignment station label");

                // The station value is stored in the spot leader elevation parameter.
                return Element.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_LEADER_ELEVATION).AsDouble();
            }

            set
            {
                if (!IsValid())
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException("Invalid alignment station label");

                // Throws if the label no longer resolves to an alignment, because Alignment.Get is
                // given whatever element the host id points to.
                ElementId alignId = Utilities.GetAlignmentStationLabelHostId(Element as SpotDimension);
                Alignment alignment = Alignment.Get(Document.GetElement(alignId));

                // Accepts values within tolerance of the displayed start and end stations;
                // anything outside that range is rejected before it is written.
                if (!MathComparisonUtils.IsLessThanOrAlmostEqual(value, alignment.DisplayedEndStation) ||
                    !MathComparisonUtils.IsGreaterThanOrAlmostEqual(value, alignment.DisplayedStartStation))
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("Value out of range", "station");
                }

                Element.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SPOT_LEADER_ELEVATION).Set(value);
            }
        }

        /// <summary>
        /// Alignment id associated with this AlignmentStationLabel
        /// </summary>
        public ElementId AlignmentId
        {
            get
            {
                if (!IsValid())
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException("Invalid alignment station label");

                return Utilities.GetAlignmentStationLabelHostId(Element as SpotDimension);
            }
        }

        /// <summary>
        /// Element id associated with SpotDimension represented by this AlignmentStationLabel
        /// </summary>
        private ElementId Id { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// Private so that instances only come from Get or Create, which set Document and Id
        /// together.
        /// </summary>
        private AlignmentStationLabel()
        {
        }

        /// <summary>
        /// Validates that an element is a valid instance for AlignmentStationLabel
        /// </summary>
        /// <param name="element">Element instance to evaluate</param>
        /// <returns>True if element is a valid instance for AlignmentStationLabel</returns>
        static public bool IsValid(Element element)
        {
            // Both curve-label and symbol spot elevation categories count as station labels.
            if (!(element is SpotDimension))
                return false;

            Category category = element.Category;
            if (null == category)
                return false;

            BuiltInCategory biCategory = category.BuiltInCategory;
            return biCategory == BuiltInCategory.OST_SpotElevCurveLabels || biCategory == BuiltInCategory.OST_SpotElevSymbols;
        }
        /// <summary>
        /// Validates that a element is a valid instance for labels created using AlignmentStationLabel
        /// </summary>
        /// <param name="type">Element instance to evaluate</param>
        /// <returns>True if element is a valid instance for SpotDimension type created using AlignmentStationLabel</returns>
        static public bool IsValidType(Element type)
        {
            return Infrastructure.AlignmentStationLabelTypes.IsValidAlignmentStationLabelType(type);
        }

        static public bool IsRecommendedTypeForSet(Element type)
        {
            return Infrastructure.AlignmentStationLabelTypes.IsValidAlignmentStationLabelSetsType(type);
        }

        static public ElementId CreateRecommendedTypeForSet(Document document)
        {
            return Infrastructure.AlignmentStationLabelTypes.CreateLabelSetType(document);
        }
        /// <summary>
        /// Validates that the AlignmentStationLabel is valid, not the SpotDimension used to represent it
        /// </summary>
        /// <returns>True if the AlignmentStationLabel is valid</returns>
        public bool IsValid()
        {
            // A label whose document is not supported is invalid, even when the element itself
            // still qualifies.
            if (!Utilities.IsSupportedDocument(Document))
                return false;

            return IsValid(Element);
        }

        /// <summary>
        /// Gets or creates an AlignmentStationLabel using an element
        /// </summary>
        /// <param name="element">The element from which to obtain an AlignmentStationLabel</param>
        /// <returns>An AlignmentStationLabel for the element</returns>
        static public AlignmentStationLabel Get(Element element)
        {
            if (!IsValid(element))
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Element invalid for AlignmentStationLabel.");

            // A new wrapper on every call; only the document and id are stored, so the element is
            // looked up again on each access.
            return new AlignmentStationLabel
            {
                Document = element.Document,
                Id = element.Id
            };
        }

        /// <summary>
        /// Gets or creates a collection of AlignmentStationLabels attached to a specific Alignment in a view
        /// </summary>
        /// <param name="alignment">The alignment for which to obtain AlignmentStationLabels</param>
        /// <param name="viewId">If specified, returns only labels in the specified view (optional)</param>
        /// <returns>A collection of AlignmentStationLabels</returns>
        static private ICollection<AlignmentStationLabel> GetAlignmentStationLabelsInternal(Alignment alignment, ElementId viewId)
        {
            ICollection<AlignmentStationLabel> retList = new List<AlignmentStationLabel>();

            FilteredElementCollector collector = new FilteredElementCollector(alignment.Element.Document).OfClass(typeof(SpotDimension));

            foreach (SpotDimension ele in collector.ToElements().Cast<SpotDimension>())
            {
                if (!IsValid(ele))
                    continue;

                // Pass the Element instead of Id to address data compatibility issues in earlier releases
                if (alignment.Element.Id != Utilities.GetAlignmentStationLabelHostId(ele))
                    continue;

                // InvalidElementId means no view filter, so labels in every view are returned.
                if (viewId != ElementId.InvalidElementId)
                {
                    if (ele.OwnerViewId != viewId)
                        continue;
                }

                if (Get(ele) is AlignmentStationLabel asl)
                {
                    retList.Add(asl);
                }
            }

            return retList;
        }

        /// <summary>
        /// Gets or creates a collection of AlignmentStationLabels attached to a specific Alignment
        /// </summary>
        /// <param name="alignment">The alignment for which to obtain AlignmentStationLabels</param>
        /// <returns>A collection of AlignmentStationLabels</returns>
        static public ICollection<AlignmentStationLabel> GetAlignmentStationLabels(Alignment alignment)
        {
            return GetAlignmentStationLabelsInternal(alignment, ElementId.InvalidElementId);
        }

        /// <summary>
        /// Gets or creates a collection of AlignmentStationLabels attached to a specific Alignment in a view
        /// </summary>
        /// <param name="alignment">The alignment for which to obtain AlignmentStationLabels</param>
        /// <param name="viewId">If specified, returns only labels in the specified view (optional)</param>
        /// <returns>A collection of AlignmentStationLabels</returns>
        static public ICollection<AlignmentStationLabel> GetAlignmentStationLabels(Alignment alignment, ElementId viewId)
        {
            return GetAlignmentStationLabelsInternal(alignment, viewId);
        }

        /// <summary>
        /// Creates a new AlignmentStationLabel for the specified alignment using specific Alignment setting in the document and in the specific view you are supplying.
        /// </summary>
        /// <param name="view">The view in which to create a AlignmentStationLabel</param>
        /// <param name="options">Options of AlignmentStationLabel</param>
        /// <returns>The new AlignmentStationLabel</returns>
        public static AlignmentStationLabel Create(Alignment alignment, Autodesk.Revit.DB.View view, AlignmentStationLabelOptions options)
        {
            if (alignment == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("alignment");
            }

            if (view == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("view");
            }

            if (options == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("options");
            }

            if (!alignment.IsValid())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("Invalid alignment specified.", "alignment");
            }

            Document document = alignment.Element.Document;
            if (!document.Equals(view.Document))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("View specified not from the same document as the alignment.", "view");
            }

            // InvalidElementId is allowed and leaves the type chosen by
            // CreateAlignmentStationLabel unchanged.
            if (options.TypeId != ElementId.InvalidElementId && !AlignmentStationLabel.IsValidType(document.GetElement(options.TypeId)))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("TypeId in options is invalid.", "options");
            }

            // The point comes from the requested station before any range check; the range is only
            // checked later, through the Station setter.
            XYZ point = alignment.GetPointAtStation(options.Station);

            SpotDimension label = SpotDimension.CreateAlignmentStationLabel(
                alignment.Element,
                view,
                point,
                options.HasLeader,
                options.LeaderEnd ?? point,
                options.LeaderShoulder ?? point);

            if (null == label)
                return null;

            if (options.TypeId != ElementId.InvalidElementId)
            {
                label.SpotDimensionType = document.GetElement(options.TypeId) as SpotDimensionType;
            }

            AlignmentStationLabel asl = new AlignmentStationLabel()
            {
                Document = label.Document,
                Id = label.Id
            };

            // Written after the element exists, so an out-of-range station throws with the new
            // label already created.
            asl.Station = options.Station;

            return asl;
        }

        /// <summary>
        /// Creates a new set of AlignmentStationLabel for the specified alignment using specific Alignment setting in the document and in the specific view you are supplying.
        /// </summary>
        /// <param name="view">The view in which to create a AlignmentStationLabel</param>
        /// <param name="options">Options for setting station labels</param>
        /// <returns>A collection of the created AlignmentStationLabels</returns>
        public static ICollection<AlignmentStationLabel> CreateSet(Alignment alignment, Autodesk.Revit.DB.View view, AlignmentStationLabelSetOptions options)
        {
            if (alignment == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("alignment");
            }

            if (view == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("view");
            }

            if (options == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("options");
            }

            if (!alignment.IsValid())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("Argument 'alignment' is invalid.", "alignment");
            }

            Document document = alignment.Element.Document;
            if (!document.Equals(view.Document))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("View specified from a different document than the alignment.", "view");
            }

            ElementId typeId = options.TypeId;
            // Unlike Create, a type is required here; InvalidElementId resolves to no element and
            // is rejected.
            if (!AlignmentStationLabel.IsValidType(document.GetElement(typeId)))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("TypeId in options is invalid.", "options");
            }

            double interval = options.Interval ?? AlignmentStationLabelSetOptionDefaults.GetDefaultIntervalValue(document);
            // Intervals under 1 are rejected, which also prevents a zero interval from producing
            // an unbounded number of labels.
            if (interval < 1)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("Interval in options is too small.", "interval");
            }

            double offset = options.Offset ?? AlignmentStationLabelSetOptionDefaults.GetDefaultOffsetValue(document);

            double startStation = options.StartStation ?? alignment.DisplayedStartStation;
            // Clamps the range to the alignment, for example a requested 50 to 900 on an alignment
            // displayed from 100 to 800 becomes 100 to 800.
            startStation = MathComparisonUtils.IsGreaterThan(startStation, alignment.DisplayedStartStation) ? startStation : alignment.DisplayedStartStation;

            double endStation = options.EndStation ?? alignment.DisplayedEndStation;
            endStation = MathComparisonUtils.IsLessThan(endStation, alignment.DisplayedEndStation) ? endStation : alignment.DisplayedEndStation;

            // Only an inverted range fails; equal start and end stations are allowed.
            if (MathComparisonUtils.IsGreaterThan(startStation, endStation))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("StartStation and EndStation in options are invalid.", "startStation/endStation");
            }

            ICollection<ElementId> ids = SpotDimension.CreateAlignmentStationLabelSet(
                alignment.Element,
                view,
                typeId,
                startStation,
                endStation,
                interval,
                offset);

            List<AlignmentStationLabel> labels = new List<AlignmentStationLabel>();
            foreach (ElementId id in ids)
            {
                // Get throws if any returned id is not a valid station label.
                labels.Add(Get(document.GetElement(id)));
            }

            return labels;
        }
    }
}

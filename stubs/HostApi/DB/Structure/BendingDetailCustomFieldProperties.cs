// Stand-in for the host's API: the settings of a bending detail field of a schedule: what its bending details show and how.
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    /// <summary>
    /// Keeps a schedule bending detail field's settings as plain properties, with no dimension type
    /// or line style chosen at first; ValidateProperties looks up, in the document given to the
    /// constructor, the type of each enabled kind of dimension and checks its style, then joins one
    /// line per problem found, so an empty string means there are none.
    /// </summary>
    public class BendingDetailCustomFieldProperties : ICustomFieldProperties
    {
        private readonly Document m_document;

        /// <summary>New settings show every kind of dimension with no type or line style chosen yet.</summary>
        public BendingDetailCustomFieldProperties(Document document)
        {
            m_document = document;
        }

        public ElementId LineStyleId { get; set; } = ElementId.InvalidElementId;
        public BendingDetailDisplayParametersOptions ParametersDisplayOption { get; set; }
        public BendingDetailSegmentsRepresentation SegmentsRepresentation { get; set; }
        public BendingDetailFor3DShapesOptions RepresentaionOf3DShapes { get; set; }
        public BendingDetailCustomFieldMultipleValuesIndicatorOptions MultipleValuesIndicatorOption { get; set; }

        public bool SegmentLengthDimensionsEnabled { get; set; } = true;
        public ElementId SegmentLengthDimensionTypeId { get; set; } = ElementId.InvalidElementId;
        public double SegmentLengthDimensionsOffset { get; set; }
        public BendingDetailSegmentLengthsDisplayOptions SegmentLengthsDisplayOption { get; set; }
        public BendingDetailSegmentLengthsDisplayOptions SegmentLengthsForArcsDisplayOption { get; set; }
        public BendingDetailDimensionTextPosition SegmentLengthDimensionTextPosition { get; set; }
        public bool SegmentLengthDimensionsForHooksEnabled { get; set; } = true;
        public bool OrthogonalAndOverallDimesionsEnabled { get; set; }

        public bool AngularDimensionsEnabled { get; set; } = true;
        public ElementId AngularDimensionTypeId { get; set; } = ElementId.InvalidElementId;
        public double AngularDimensionsOffset { get; set; }
        public BendingDetailAngularDimensionsDisplayOptions AngularDimensionsDisplayOption { get; set; }
        public bool AngularDimensionsForHooksEnabled { get; set; } = true;
        public bool AngularDimensionsForCranksEnabled { get; set; } = true;
        public BendingDetailAngularDimensionsMeasurementOptions AngularDimensionsMeasurementOptions { get; set; }
        public BendingDetailDimensionTextPosition AngularDimensionTextPosition { get; set; }

        public bool BendDiameterDimensionsEnabled { get; set; } = true;
        public BendingDetailBendDiameterDimensionType BendDiameterDimensionType { get; set; }
        public ElementId RadialDimensionTypeId { get; set; } = ElementId.InvalidElementId;
        public ElementId DiameterDimensionTypeId { get; set; } = ElementId.InvalidElementId;
        public bool BendDiameterDimensionsForHooksEnabled { get; set; }
        public bool BendDiameterDimensionsForSegmentsEnabled { get; set; }

        /// <summary>What is wrong with the settings for the schedule, empty when nothing is: each dimension shown needs a type of its style, offsets can't be negative.</summary>
        public string ValidateProperties(ViewSchedule schedule)
        {
            var problems = new[]
            {
                SegmentLengthDimensionsEnabled && !IsOfStyle(SegmentLengthDimensionTypeId, DimensionStyleType.Linear) ? "The segment length dimension type is not a linear dimension type." : null,
                AngularDimensionsEnabled && !IsOfStyle(AngularDimensionTypeId, DimensionStyleType.Angular) ? "The angular dimension type is not an angular dimension type." : null,
                BendDiameterDimensionsEnabled && BendDiameterDimensionType == BendingDetailBendDiameterDimensionType.Radial && !IsOfStyle(RadialDimensionTypeId, DimensionStyleType.Radial)
                    ? "The radial dimension type is not a radial dimension type." : null,
                BendDiameterDimensionsEnabled && BendDiameterDimensionType == BendingDetailBendDiameterDimensionType.Diameter && !IsOfStyle(DiameterDimensionTypeId, DimensionStyleType.Diameter)
                    ? "The diameter dimension type is not a diameter dimension type." : null,
                SegmentLengthDimensionsOffset < 0 || AngularDimensionsOffset < 0 ? "Dimension offsets can't be negative." : null,
            };
            return string.Join("\n", problems.Where(p => p != null));
        }

        private bool IsOfStyle(ElementId typeId, DimensionStyleType style) => m_document.GetElement(typeId) is DimensionType type && type.StyleType == style;
    }
}

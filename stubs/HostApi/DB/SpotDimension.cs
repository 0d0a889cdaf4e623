// Stand-in for the host's API: a spot dimension in a view, referring to the element it labels. An alignment station label
// is one on an alignment: it keeps its station in SPOT_LEADER_ELEVATION, its point, owner view, host and type in parameters.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class SpotDimension : Dimension
    {
        public SpotDimension(Document document) : base(document) { }

        /// <summary>Stand-in plumbing: the alignment's point at a station, which the host computes from the alignment (its start hands it in).</summary>
        public static System.Func<Element, double, XYZ> AlignmentPointAtStation { get; set; }

        public ReferenceArray References
        {
            get
            {
                var references = new ReferenceArray();
                if (ParameterStore.TryGetValue("HostId", out var host) && host != null)
                {
                    references.Append(new Reference(Document.GetElement(new ElementId(System.Convert.ToInt64(host)))));
                }
                return references;
            }
        }

        public ElementId OwnerViewId => ParameterStore.TryGetValue("OwnerViewId", out var view) && view != null ? new ElementId(System.Convert.ToInt64(view)) : ElementId.InvalidElementId;

        public SpotDimensionType SpotDimensionType
        {
            get => Document.GetElement(GetTypeId()) as SpotDimensionType;
            set => ParameterStore["TypeId"] = value.Id.Value;
        }

        /// <summary>A station label on the alignment at a point of it in the view (host-internal); the station is set by the caller.</summary>
        public static SpotDimension CreateAlignmentStationLabel(Element alignment, View view, XYZ point, bool hasLeader, XYZ leaderEnd, XYZ leaderShoulder)
        {
            var label = new SpotDimension(alignment.Document) { Category = Category.GetCategory(alignment.Document, BuiltInCategory.OST_SpotElevSymbols) };
            alignment.Document.AddElement(label);
            label.ParameterStore["HostId"] = alignment.Id.Value;
            label.ParameterStore["OwnerViewId"] = view.Id.Value;
            label.ParameterStore["Point"] = $"{point.X} {point.Y} {point.Z}";
            label.ParameterStore["HasLeader"] = hasLeader;
            label.ParameterStore[BuiltInParameter.SPOT_LEADER_ELEVATION.ToString()] = 0.0;
            return label;
        }

        /// <summary>
        /// Labels of the type along the alignment in the view (host-internal): one at each multiple of the interval between the
        /// stations, placed at the offset from the alignment's point there.
        /// </summary>
        public static ICollection<ElementId> CreateAlignmentStationLabelSet(Element alignment, View view, ElementId typeId, double startStation, double endStation, double interval, double offset)
        {
            var ids = new List<ElementId>();
            for (var station = System.Math.Ceiling(startStation / interval - 1e-9) * interval; station <= endStation + 1e-9; station += interval)
            {
                var label = CreateAlignmentStationLabel(alignment, view, AlignmentPointAtStation(alignment, station), false, XYZ.Zero, XYZ.Zero);
                label.ParameterStore["TypeId"] = typeId.Value;
                label.ParameterStore["Offset"] = offset;
                label.ParameterStore[BuiltInParameter.SPOT_LEADER_ELEVATION.ToString()] = station;
                ids.Add(label.Id);
            }
            return ids;
        }
    }
}

using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    /// Options for creating AlignmentStationLabel
    /// </summary>
    public class AlignmentStationLabelOptions
    {
        /// <summary>
        /// TypeId of AlignmentStationLabel style
        /// </summary>
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// If true, adds a leader to the label that is connected to the Alignment.
        /// </summary>
        public bool HasLeader { get; set; } = true;

        /// <summary>
        /// The Alignment Station value to place at the start of the leader.
        /// </summary>
        public double Station { get; set; }

        /// <summary>
        /// The end point of the leader.
        /// </summary>
        public XYZ LeaderEnd { get; set; }

        /// <summary>
        /// The shoulder point of the leader.
        /// </summary>
        public XYZ LeaderShoulder { get; set; }

        /// <summary>
        /// Constructor with default values for all open
        /// </summary>
        public AlignmentStationLabelOptions(double station)
        {
            Station = station;
        }
    }
}

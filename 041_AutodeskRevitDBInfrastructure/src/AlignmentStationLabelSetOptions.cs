using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    /// Options for creating AlignmentStationLabelSet
    /// </summary>
    public class AlignmentStationLabelSetOptions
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
        /// The start station
        /// </summary>
        public double? StartStation { get; set; } = null;

        /// <summary>
        ///  The end station
        /// </summary>
        public double? EndStation { get; set; } = null;

        /// <summary>
        /// The interval between station labels
        /// </summary>
        public double? Interval { get; set; } = null;

        /// <summary>
        /// The offset from start of alignment
        /// </summary>
        public double? Offset { get; set; } = null;

        /// <summary>
        /// Constructor with default values for all open
        /// </summary>
        public AlignmentStationLabelSetOptions()
        {
        }
    }
}

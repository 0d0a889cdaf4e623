/*
 * Fixed English names and labels for the alignment code: the alignment type, the application and
 * data identifiers, the default station label set and arrowhead type names, and the station
 * prefix.
 */
namespace Autodesk.Revit.DB.Infrastructure.Properties
{
    /// <summary>The part's strings.</summary>
    internal static class Resources
    {
        internal static string AlignmentTypeName => "Alignment";
        internal static string DefaultAlignmentApplicationId => "Alignments";
        internal static string DefaultAlignmentApplicationDataId => "Alignment";
        internal static string AlignmentStationLabelSetTypeDefaultName => "Alignment Station Label Set";
        internal static string AlignmentStationLabel_StationIndication => "STA";
        internal static string HeavyEndTickMarkArrowHeadTypeDefaultName => "Heavy End Tick Mark";
    }
}

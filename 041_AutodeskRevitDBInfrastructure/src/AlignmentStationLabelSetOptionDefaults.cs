namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    ///   The values a station label set takes where its options leave them out: a label every 100 stationing
    ///   units of the document, on the alignment.
    /// </summary>
    internal static class AlignmentStationLabelSetOptionDefaults
    {
        private const double DefaultInterval = 100.0;

        internal static double GetDefaultIntervalValue(Document document) =>
            UnitUtils.ConvertToInternalUnits(DefaultInterval, Utilities.GetStationingUnitsType(document));

        internal static double GetDefaultOffsetValue(Document document) => 0.0;
    }
}

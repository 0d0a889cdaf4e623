/*
 * Defines the straight-segment columns of a pressure loss report and turns one segment of an MEP
 * section into the text of each column. getFieldValue picks the value by comparing the column name
 * with the same resource strings that generateSegmentFields lists, and a name that matches none of
 * them gives an empty string.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace PressureLossReport
{
    /// <summary>The report's straight segment fields.</summary>
    public static class SegmentsInfo
    {
        /// <summary>
        /// Sets the columns in the order section, element, flow, length, pressure loss.
        /// </summary>
        public static void generateSegmentFields(PressureLossReportData data) =>
            data.StraightSegFields = SectionsInfo.Fields(ReportResource.section, ReportResource.element, ReportResource.flow, ReportResource.length, ReportResource.pressureLoss);

        /// <summary>A straight segment's value of a field.</summary>
        public static string getFieldValue(MEPSection section, Element segment, string field) =>
            field == ReportResource.section ? section.Number.ToString(System.Globalization.CultureInfo.InvariantCulture)
            : field == ReportResource.element ? segment.Name
            : field == ReportResource.flow ? SectionsInfo.Number(section.Flow)
            : field == ReportResource.length ? SectionsInfo.Number(section.GetSegmentLength(segment.Id))
            : field == ReportResource.pressureLoss ? SectionsInfo.Number(section.GetPressureDrop(segment.Id))
            : string.Empty;
    }
}

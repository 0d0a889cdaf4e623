using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace PressureLossReport
{
    /// <summary>The report's fitting and accessory fields.</summary>
    public static class FittingsInfo
    {
        public static void generateFittingFields(PressureLossReportData data) =>
            data.FittingFields = SectionsInfo.Fields(ReportResource.section, ReportResource.element, ReportResource.lossCoefficient, ReportResource.pressureLoss);

        /// <summary>A fitting's or accessory's value of a field.</summary>
        public static string getFieldValue(MEPSection section, Element fitting, string field) =>
            field == ReportResource.section ? section.Number.ToString(System.Globalization.CultureInfo.InvariantCulture)
            : field == ReportResource.element ? fitting.Name
            : field == ReportResource.lossCoefficient ? SectionsInfo.Number(section.GetCoefficient(fitting.Id))
            : field == ReportResource.pressureLoss ? SectionsInfo.Number(section.GetPressureDrop(fitting.Id))
            : string.Empty;
    }
}

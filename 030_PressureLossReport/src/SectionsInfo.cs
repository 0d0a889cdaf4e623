using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace PressureLossReport
{
    /// <summary>The elements of a section and the report's section fields.</summary>
    public static class SectionsInfo
    {
        /// <summary>Sorts the section's elements by kind: straight segments, fittings, accessories and the rest; a null list is skipped.</summary>
        public static void getSectionElements(MEPSection section, List<Element> segments, List<FamilyInstance> fittings, List<FamilyInstance> accessories, List<Element> others)
        {
            foreach (var element in section.GetElementIds().Select(id => ElementOf(id)).Where(e => e != null))
            {
                switch (element.Category?.BuiltInCategory)
                {
                    case BuiltInCategory.OST_DuctCurves:
                    case BuiltInCategory.OST_PipeCurves:
                        segments?.Add(element);
                        break;
                    case BuiltInCategory.OST_DuctFitting:
                    case BuiltInCategory.OST_PipeFitting:
                        if (element is FamilyInstance fitting) fittings?.Add(fitting);
                        break;
                    case BuiltInCategory.OST_DuctAccessory:
                    case BuiltInCategory.OST_PipeAccessory:
                        if (element is FamilyInstance accessory) accessories?.Add(accessory);
                        break;
                    default:
                        others?.Add(element);
                        break;
                }
            }
        }

        /// <summary>The section fields of a new format, all listed in this order.</summary>
        public static void generateSectionFields(PressureLossReportData data) =>
            data.AvailableFields = Fields(ReportResource.section, ReportResource.element, ReportResource.flow, ReportResource.length, ReportResource.pressureLoss);

        /// <summary>A section's value of a field.</summary>
        public static string getFieldValue(MEPSection section, string field, Document document) =>
            field == ReportResource.section ? section.Number.ToString(CultureInfo.InvariantCulture)
            : field == ReportResource.element ? string.Join(" ", section.GetElementIds().Select(id => document.GetElement(id)?.Name))
            : field == ReportResource.flow ? Number(section.Flow)
            : field == ReportResource.length ? Number(section.TotalCurveLength)
            : field == ReportResource.pressureLoss ? Number(section.TotalPressureLoss)
            : string.Empty;

        internal static List<PressureLossParameter> Fields(params string[] names) =>
            names.Select((name, i) => new PressureLossParameter(name) { Selected = true, DisplayOrder = i }).ToList();

        internal static string Number(double value) => Math.Round(value, 4).ToString(CultureInfo.InvariantCulture);

        private static Element ElementOf(ElementId id) => PressureLossReportHelper.instance?.Document?.GetElement(id);
    }
}

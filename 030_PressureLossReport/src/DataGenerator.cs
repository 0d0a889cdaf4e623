/*
 * Builds the whole report in memory before the file is touched. Each system from the helper's
 * sorted list adds its blocks, and each block is a title, an optional header row and rows of cell
 * text. The chosen format then renders all blocks into one string. Csv and Html walk the same
 * blocks, so any block added here appears in both formats. A failure while gathering data
 * propagates before any file is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using UserInterfaceUtility.Controller;

namespace PressureLossReport
{
    /// <summary>
    /// Writes the pressure loss report of the helper's systems: per system its information, its sections with the format's
    /// fields, its critical path, and the details of its straight segments and of its fittings and accessories, as the format asks;
    /// as a web page or as comma-separated values.
    /// </summary>
    public class DataGenerator
    {
        /// <summary>Writes the report; false, after a warning, when the file can't be written.</summary>
        public bool SaveReportToFile(string fileName, PressureLossReportData settings, SaveType type)
        {
            // A null header marks a two-column block of labels and values; table blocks carry
            // their field names as the header.
            var blocks = new List<(string title, List<string> header, List<List<string>> rows)>();
            var helper = PressureLossReportHelper.instance;
            foreach (var system in helper.getSortedSystems())
            {
                var sections = new List<MEPSection>();
                // Fills sections with the system's sections; every table below follows this order.
                MEPSystemInfo.getSectionsFromSystem(system, sections);
                if (settings.DisplaySysInfo)
                {
                    // A missing SystemType parameter or a null value gives an empty cell.
                    blocks.Add((system.Name, null, new List<List<string>>
                    {
                        new List<string> { ReportResource.systemName, system.Name },
                        new List<string> { ReportResource.systemType, system.LookupParameter("SystemType")?.AsString() ?? string.Empty },
                    }));
                }
                var fields = PressureLossReportData.SelectedFields(settings.AvailableFields);
                // One row per section, with the values in the same order as the selected fields in
                // the header.
                blocks.Add((system.Name + " - " + ReportResource.sections, fields,
                    sections.Select(s => fields.Select(f => SectionsInfo.getFieldValue(s, f, system.Document)).ToList()).ToList()));
                if (settings.DisplayCriticalPath)
                {
                    var critical = system.GetCriticalPathSectionNumbers();
                    // Sums TotalPressureLoss over the sections whose Number is on the critical
                    // path. For example, path 1, 3 with losses 10 and 5 gives a total of 15, and
                    // the path prints as 1-3.
                    var loss = sections.Where(s => critical.Contains(s.Number)).Sum(s => s.TotalPressureLoss);
                    blocks.Add((system.Name + " - " + ReportResource.criticalPath, null, new List<List<string>>
                    {
                        new List<string> { ReportResource.criticalPath, string.Join("-", critical) },
                        new List<string> { ReportResource.totalPressureLoss, SectionsInfo.Number(loss) },
                    }));
                }
                if (settings.DisplayDetailInfoForStraightSeg)
                {
                    var segmentFields = PressureLossReportData.SelectedFields(settings.StraightSegFields);
                    blocks.Add((system.Name + " - " + ReportResource.straightSegments, segmentFields, sections.SelectMany(s =>
                    {
                        var segments = new List<Element>();
                        // Only the first list slot is given, so only those elements become rows,
                        // each holding the segment field values.
                        SectionsInfo.getSectionElements(s, segments, null, null, null);
                        return segments.Select(segment => segmentFields.Select(f => SegmentsInfo.getFieldValue(s, segment, f)).ToList());
                    }).ToList()));
                }
                if (settings.DisplayFittingLCSum)
                {
                    var fittingFields = PressureLossReportData.SelectedFields(settings.FittingFields);
                    blocks.Add((system.Name + " - " + ReportResource.fittings, fittingFields, sections.SelectMany(s =>
                    {
                        var fittings = new List<FamilyInstance>();
                        // The same list fills the second and third slots, so both element kinds
                        // land in one table.
                        SectionsInfo.getSectionElements(s, null, fittings, fittings, null);
                        return fittings.Select(fitting => fittingFields.Select(f => FittingsInfo.getFieldValue(s, fitting, f)).ToList());
                    }).ToList()));
                }
            }
            try
            {
                // Writes all the text at once in UTF-8; the output is CSV only for SaveType.csv,
                // and HTML for any other type.
                File.WriteAllText(fileName, type == SaveType.csv ? Csv(blocks) : Html(blocks), Encoding.UTF8);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                UIHelperFunctions.ShowMsgWarning(string.Format(ReportResource.CanotSave, e.Message), ReportResource.warningTitle);
                return false;
            }
        }

        private static string Csv(IEnumerable<(string title, List<string> header, List<List<string>> rows)> blocks)
        {
            // A cell that holds a comma, a quote or a line feed is quoted, with its inner quotes
            // doubled: a"b,c becomes "a""b,c".
            string Line(IEnumerable<string> cells) => string.Join(",", cells.Select(c => c.IndexOfAny(new[] { ',', '"', '\n' }) < 0 ? c : "\"" + c.Replace("\"", "\"\"") + "\""));
            var text = new StringBuilder().AppendLine(ReportResource.reportTitle);
            foreach (var (title, header, rows) in blocks)
            {
                // Each block starts with a blank line and its title, quoted like any other cell.
                text.AppendLine().AppendLine(Line(new[] { title }));
                if (header != null) text.AppendLine(Line(header));
                rows.ForEach(row => text.AppendLine(Line(row)));
            }
            return text.ToString();
        }

        private static string Html(IEnumerable<(string title, List<string> header, List<List<string>> rows)> blocks)
        {
            // Each cell's text is HTML-encoded inside its th or td tag.
            string Cells(string tag, IEnumerable<string> cells) => "<tr>" + string.Concat(cells.Select(c => $"<{tag}>{WebUtility.HtmlEncode(c)}</{tag}>")) + "</tr>";
            var text = new StringBuilder($"<html><head><meta charset=\"utf-8\"><title>{ReportResource.reportTitle}</title></head><body><h1>{ReportResource.reportTitle}</h1>\n");
            foreach (var (title, header, rows) in blocks)
            {
                // Block titles are encoded too, since they contain system names.
                text.Append($"<h2>{WebUtility.HtmlEncode(title)}</h2><table border=\"1\">");
                if (header != null) text.Append(Cells("th", header));
                rows.ForEach(row => text.Append(Cells("td", row)));
                text.Append("</table>\n");
            }
            // Closes the body and page after the last block; with no systems, the page holds only
            // the heading.
            return text.Append("</body></html>\n").ToString();
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PressureLossReport
{
    /// <summary>
    /// The report being made: its domain (pipe or duct) and the systems it covers. The duct or pipe report command sets it up
    /// for the systems the user picked before it opens the settings dialog.
    /// </summary>
    public class PressureLossReportHelper
    {
        private readonly List<MEPSystem> m_systems;

        private PressureLossReportHelper(string domain, IEnumerable<MEPSystem> systems)
        {
            Domain = domain;
            m_systems = systems.ToList();
        }

        public static PressureLossReportHelper instance { get; private set; }

        /// <summary>The report's systems: pipe systems in the pipe domain, else duct systems.</summary>
        public static PressureLossReportHelper initialize(bool pipe, IEnumerable<MEPSystem> systems) =>
            instance = new PressureLossReportHelper(pipe ? ReportResource.pipeDomain : ReportResource.ductDomain, systems);

        public string Domain { get; }

        /// <summary>The document of the systems.</summary>
        public Document Document => m_systems.FirstOrDefault()?.Document;

        /// <summary>The systems, by name.</summary>
        public List<MEPSystem> getSortedSystems() => m_systems.OrderBy(s => s.Name).ToList();

        /// <summary>Every field of a new format: the sections', the straight segments' and the fittings'.</summary>
        public void generateAviliableFields(PressureLossReportData data)
        {
            SectionsInfo.generateSectionFields(data);
            SegmentsInfo.generateSegmentFields(data);
            FittingsInfo.generateFittingFields(data);
        }

        public static void launchHelp(bool fromPartialDialog)
        {
            new ContextualHelp(ContextualHelpType.ContextId, fromPartialDialog ? "HIDD_PRESSURE_LOSS_REPORT_PARTIAL" : "HIDD_PRESSURE_LOSS_REPORT").Launch();
        }
    }
}

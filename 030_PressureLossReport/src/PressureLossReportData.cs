using System.Collections.Generic;
using System.Linq;

namespace PressureLossReport
{
    /// <summary>A named report format: its fields and what the report shows.</summary>
    public class PressureLossReportData
    {
        public string Name { get; set; }
        /// <summary>The system domain the format is for: pipe or duct.</summary>
        public string Domain { get; set; }
        /// <summary>The name of the format a last-used report was made with.</summary>
        public string FormatName { get; set; }
        public List<PressureLossParameter> AvailableFields { get; set; } = new List<PressureLossParameter>();
        public List<PressureLossParameter> StraightSegFields { get; set; } = new List<PressureLossParameter>();
        public List<PressureLossParameter> FittingFields { get; set; } = new List<PressureLossParameter>();
        public bool DisplaySysInfo { get; set; }
        public bool DisplayCriticalPath { get; set; }
        public bool DisplayDetailInfoForStraightSeg { get; set; }
        public bool DisplayFittingLCSum { get; set; }
        public bool DisplayPumpSetInfo { get; set; }
        public bool OpenAfterCreated { get; set; }

        /// <summary>The fields the report lists, in their order.</summary>
        public static List<string> SelectedFields(IEnumerable<PressureLossParameter> fields) =>
            fields.Where(f => f.Display && f.Selected).OrderBy(f => f.DisplayOrder).Select(f => f.Name).ToList();
    }
}

using System.Collections.Generic;

namespace PressureLossReport
{
    /// <summary>The saved report formats.</summary>
    public class PressureLossReportFormats : List<PressureLossReportData>
    {
    }
}

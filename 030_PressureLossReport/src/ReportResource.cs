namespace PressureLossReport
{
    /// <summary>The report's strings.</summary>
    internal static class ReportResource
    {
        internal static string pipeDomain => "Piping";
        internal static string ductDomain => "HVAC";
        internal static string formatDefaultName => "Default";
        internal static string pipeSettingsDlgTitle => "Pipe Pressure Loss Report Settings";
        internal static string ductSettingsDlgTitle => "Duct Pressure Loss Report Settings";
        internal static string warningTitle => "Pressure Loss Report";
        internal static string CanotOpen => "The report could not be opened.";
        internal static string CanotSave => "The report could not be saved: {0}";
        internal static string deleteFormatTitle => "Delete Format";
        internal static string deleteFormatMsg => "Delete the selected format?";
        internal static string deleteLastFormatMsg => "The last format can't be deleted.";
        internal static string deleteLastFormatSubMsg => "A report needs at least one format.";
        internal static string segmentSettings => "Straight Segment Settings";
        internal static string fittingSettings => "Fitting and Accessory Settings";
        internal static string webPageFileFormat => "Web page (*.html)";
        internal static string csvFileFormat => "CSV (comma delimited) (*.csv)";
        internal static string formatNameTitle => "Save Format";
        internal static string formatName => "Format name:";
        internal static string OK => "OK";
        internal static string Cancel => "Cancel";
        internal static string reportTitle => "Pressure Loss Report";
        internal static string systemName => "System Name";
        internal static string systemType => "System Type";
        internal static string criticalPath => "Critical Path";
        internal static string totalPressureLoss => "Total Pressure Loss";
        internal static string sections => "Sections";
        internal static string straightSegments => "Straight Segments";
        internal static string fittings => "Fittings and Accessories";
        internal static string section => "Section";
        internal static string element => "Element";
        internal static string flow => "Flow";
        internal static string length => "Length";
        internal static string lossCoefficient => "Loss Coefficient";
        internal static string pressureLoss => "Pressure Loss";
        internal static string availableFields => "Available fields:";
        internal static string reportFields => "Report fields:";
    }
}

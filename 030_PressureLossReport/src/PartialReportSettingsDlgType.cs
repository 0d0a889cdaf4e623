namespace PressureLossReport
{
    /// <summary>Which fields the partial settings dialog edits.</summary>
    public enum PartialReportSettingsDlgType
    {
        Segment,
        Fitting,
    }
}

namespace PressureLossReport
{
    /// <summary>The report's file types, in the order of the save dialog's filter.</summary>
    public enum SaveType
    {
        webPage = 0,
        csv = 1,
    }
}

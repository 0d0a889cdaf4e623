namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Progress report message handler.
    /// </summary>
    /// <param name="message">Progress report message.</param>
    public delegate void ReportProgressDelegate(string message);

    /// <summary>
    /// Log message event handler.
    /// </summary>
    public delegate void LogTypeDelegate(string logInfo);
}

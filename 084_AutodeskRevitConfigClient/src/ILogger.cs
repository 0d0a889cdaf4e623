namespace Autodesk.Revit.Config.Client
{
    /// <summary>
    /// Public interface for client defines the methods that should be implemented for logging.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Method to write the trace log.
        /// </summary>
        /// <param name="message">the message being logged.</param>
        void LogMessage(string message);
    }
}

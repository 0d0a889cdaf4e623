namespace Autodesk.ExtractorUtility.Progress
{
    /// <summary>
    /// Envelope that ProgressReporter serializes. The property names are the JSON keys, written in
    /// declaration order: Message, then Title.
    /// </summary>
    public class ProgressReportMessage
    {
        /// <summary>
        /// Message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Title of message 
        /// </summary>
        public string Title { get; set; }
    }
}

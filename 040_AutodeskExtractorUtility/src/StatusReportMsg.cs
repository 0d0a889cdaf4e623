using System.Collections.Generic;

namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Message reports status
    /// </summary>
    public class StatusReportMsg : Message
    {
        /// <summary>
        /// Initializes a new instance of the StatusReportMsg class.
        /// </summary>
        public StatusReportMsg()
        {
            // -1 is the default that every MessageFactory helper also sets.
            this.Progress = -1;
            // ErrorCodes.OK is 0. A report counts as an error only when a caller sets another
            // code.
            this.ErrorCode = ErrorCodes.OK;

            this.IsCollecToBDP = false;
            // Empty rather than null, so it serializes as "" and the logger prefix adds nothing.
            this.BDPMessageType = "";
        }

        /// <summary>
        /// Gets or sets the status code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the status error code
        /// </summary>
        public ErrorCodes ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the status message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the stack trace of the exception.
        /// </summary>
        public string StackTrace { get; set; }

        /// <summary>
        /// Gets or sets the file process progress (part of the final progress)
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// Gets or sets path to the status file
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Gets or sets the Path to the thumbnail file
        /// </summary>
        public Dictionary<string, string> FileProps { get; set; }

        /// <summary>
        /// Gets the value from the thumbnail file path dictionary
        /// </summary>
        /// <param name="property">Property which can be retrieved by the outside class</param>
        /// <returns>Value for Property</returns>
        public string this[string property]
        {
            // A missing key gives null. FileProps itself must not be null, or ContainsKey throws.
            // Keys compare with the dictionary's own comparer.
            get { return FileProps.ContainsKey(property) ? FileProps[property] : null; }
        }


        public bool IsCollecToBDP { get; set; }

        /// <summary>
        /// Written in front of the JSON by TranslationWorkerLogger.WriteLog(StatusReportMsg).
        /// </summary>
        public string BDPMessageType { get; set; }

        /// <summary>
        /// Convert Dictionary FileProps to Json
        /// </summary>
        /// <returns>The value of Json string</returns>
        public string GetFieldsMessage()
        {
            // Null FileProps gives an empty string, and an empty dictionary gives "{}".
            if (this.FileProps != null)
            {
                return JsonSerializer.Stringify(this.FileProps);
            }

            return string.Empty;
        }
    }
}

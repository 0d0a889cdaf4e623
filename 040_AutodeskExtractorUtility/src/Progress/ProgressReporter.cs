using Newtonsoft.Json.Linq;
using System;

namespace Autodesk.ExtractorUtility.Progress
{
    /// <summary>
    /// Static class with entry point to progress messages to send better progress
    /// messages from FIC to intermediate processor either a JT service or etransform
    /// in any language supporting JSON.
    /// </summary>
    public static class ProgressReporter
    {
        /// <summary>
        /// Progress report message handler.
        /// </summary>
        /// <param name="statusMessage">Progress report message.</param>
        public delegate void ProcessReportedDelegate(string statusMessage);

        /// <summary>
        /// Event triggerd when progress message is received.
        /// </summary>
        public static event ProcessReportedDelegate ProgressReported;

        /// <summary>
        /// Functions exposed here to unmanaged code.
        /// This function is entry point to call progress messages.
        /// </summary>
        /// <param name="progressMessage">V8 String passed as char[0] array.</param>
        public static void ReportMessage(IProgressMessage progressMessage)
        {
            if (progressMessage == null)
            {
                throw new ArgumentNullException(nameof(progressMessage));
            }

            // IProgressMessage titles already carry the [[...]]: form, so they are not wrapped
            // again.
            string message = progressMessage.GetMessage();
            string title = progressMessage.GetTitle();
            ReportMessage(title, message, formatTitle: false);
        }

        /// <summary>
        /// Functions exposed here to unmanaged code.
        /// This function is entry point to call progress messages.
        /// </summary>
        /// <param name="title">The title of the message.</param>
        /// <param name="message">The message.</param>
        public static void ReportMessage(string title, JToken message)
        {
            // A scalar is wrapped in an array. Example: "done" becomes ["done"]. Objects and
            // arrays pass through unchanged.
            if (message is JValue)
            {
                message = new JArray { message };
            }

            // The title is wrapped by FormatTitle. Example: "progress" becomes "[[progress]]:".
            ReportMessage(title, message.ToString(Newtonsoft.Json.Formatting.None), formatTitle: true);
        }

        private static void ReportMessage(string title, string message, bool formatTitle)
        {
            var progressReportMessage = new ProgressReportMessage()
            {
                Title = formatTitle ? FormatTitle(title) : title,
                Message = message,
            };

            // The message is already JSON text. It is embedded as a string value, so its quotes
            // and backslashes are escaped a second time.
            var progressReportMessageJson = JsonSerializer.Stringify(progressReportMessage);

            // With no subscribers the message is dropped. The event is static, so handlers stay
            // attached until removed.
            ProgressReported?.Invoke(progressReportMessageJson);
        }

        private static string FormatTitle(string title)
        {
            return "[[" + title + "]]:";
        }
    }
}

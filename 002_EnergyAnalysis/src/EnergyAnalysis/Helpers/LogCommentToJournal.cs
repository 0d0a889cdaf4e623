using Autodesk.Revit.UI;

namespace EnergyAnalysis.Helpers
{
    /// <summary>
    /// Writes add-in messages into the host journal with a fixed prefix, e.g. "[EnergyAnalysis]:
    /// Upload done".
    /// </summary>
    public class LogCommentToJournal
    {
        private UIApplication _uiApp;

        /// <summary>
        /// Pre-append string to log in Journal file
        /// </summary>
        private string preTagInfo = "[EnergyAnalysis]: {0}";

        public LogCommentToJournal(UIApplication uiApplication)
        {
            _uiApp = uiApplication;
        }

        /// <summary>
        /// Logging in journal file, like an info or exception.
        /// </summary>
        /// <param name="infoMessage"></param>
        public void LogInfo(string infoMessage)
        {
            // The message is passed as a format argument, so braces in it are written as they are.
            _uiApp.Application.WriteJournalComment(string.Format(preTagInfo, infoMessage), true);
        }

        public void LogException(string exceptionMessage)
        {
            _uiApp.Application.WriteJournalComment(string.Format(preTagInfo, exceptionMessage), true);
        }
    }
}

/*
 * Forwards every client log message to the Revit journal. It keeps the most recent message that
 * contains "Exception", which the provider reports as the cause of a failed download.
 */
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Config.Client;

namespace Autodesk.Revit.CloudConfiguration
{
    internal class JournalLogger : ILogger
    {
        private readonly ControlledApplication _revitApp;

        public JournalLogger(ControlledApplication revitApp)
        {
            _revitApp = revitApp;
        }

        public string DownloadRevitCloudConfigStatusAndDetailInfo { get; private set; }

        public void LogMessage(string message)
        {
            // The match is case-sensitive, and a later match replaces the earlier one.
            if (message.Contains("Exception"))
            {
                this.DownloadRevitCloudConfigStatusAndDetailInfo = message;
            }

            _revitApp.WriteJournalComment(message, false);
        }
    }
}

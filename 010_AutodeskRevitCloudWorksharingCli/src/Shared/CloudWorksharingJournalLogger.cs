/*
 * Writes collaboration status and exception messages to the host application's journal. Each is a
 * time-stamped comment prefixed with a fixed tag and the caller's name.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudWorksharing.Shared;
using System;

namespace Autodesk.Revit.CloudWorksharing.Clients.Shared
{
    public class CloudWorksharingJournalLogger : ICloudWorksharingJournalLogger
    {
        private readonly ControlledApplication _application;

        public CloudWorksharingJournalLogger(ControlledApplication application)
        {
            _application = application;
        }

        public void JournalCollaborationStatus(string callersName, string message)
        {
            _application.WriteJournalComment("Skscraper: " + callersName + ": " + message, addTimeStamp: true);
        }

        public void JournalCollaborationException(string callersName, string message, Exception e)
        {
            String exceptionMessage = GetExceptionMessage(e);
            // The exception text follows the message directly with no separator. It is empty
            // unless the debug mode is set, so by default only the message is journaled.
            JournalCollaborationStatus(callersName, message + exceptionMessage);
        }

        private String GetExceptionMessage(Exception e)
        {
            // ToString includes the exception type, message, stack trace and any inner exceptions.
            if (Application.IsDebugModeSet("VerboseExceptionJournaling"))
            {
                return e.ToString();
            }
            return "";
        }
    }
}

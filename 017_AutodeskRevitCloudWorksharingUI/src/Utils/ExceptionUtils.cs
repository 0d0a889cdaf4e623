/*
 * Writes a failed cloud model open to the journal as an error, then picks the dialog message from
 * the exception's type, falling back to a general message.
 */
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudWorksharing.UI.Properties;
using Autodesk.Revit.Exceptions;

namespace Autodesk.Revit.CloudWorksharing.UI.Utils
{
    /// <summary>
    /// Turns the exception that stopped opening a cloud model into the message the open dialog shows.
    /// </summary>
    internal static class ExceptionUtils
    {
        public static string mapExceptionToMessage(Exception exception, Application app, string modelName)
        {
            // Without an application nothing is journaled, but the message is still built and
            // returned.
            app?.WriteJournalComment($"Opening cloud model '{modelName}' failed: {exception.GetType().Name}: {exception.Message}", true);
            // The type checks run in order and the first match wins, so a subclass of one of these
            // exceptions gets that exception's message.
            if (exception is ServerModelCorruptedException)
            {
                return string.Format(Resources.String_Revit_ModelCorrupted, modelName);
            }
            if (exception is RevitServerCommunicationException)
            {
                return Resources.String_Revit_InternetConnection;
            }
            if (exception is InsufficientResourcesException)
            {
                return Resources.String_Revit_LowDiskSpace;
            }
            // Any other exception gets the general message, filled with the model name and the
            // exception's own text.
            return string.Format(Resources.String_Revit_CannotOpenSelectedFile, modelName, exception.Message);
        }
    }
}

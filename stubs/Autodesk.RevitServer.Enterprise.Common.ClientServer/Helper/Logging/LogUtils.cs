// Stand-in for the model server's client-server library: the server's log, written through the logger the server sets, else to the trace.
using System;
using System.Diagnostics;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Logging
{
    public static class LogUtils
    {
        /// <summary>Stand-in plumbing: the logger that the server sets at its start.</summary>
        public static ILogger Logger { get; set; }

        public static void LogMessage(string message)
        {
            if (Logger != null)
                Logger.LogInfo(message);
            else
                Trace.WriteLine(message);
        }

        public static void LogMessage(Exception exception)
        {
            if (Logger != null)
                Logger.LogError(exception.ToString());
            else
                Trace.WriteLine(exception.ToString());
        }

        public static void logComment(string comment)
        {
            LogMessage(comment);
        }

        public static void logException(Exception exception)
        {
            LogMessage(exception);
        }
    }
}

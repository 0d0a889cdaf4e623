using System;
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace SiteLinker.ADP
{
    /// <summary>
    /// Usage analytics of the site linker (and its UI): timings, units, failures, each tagged with the add-in and the current
    /// link request's session; written to the host's journal, where the host's analytics pick them up.
    /// </summary>
    public static class ADPWorker
    {
        public enum Key
        {
            INFO_CLK_CREATE_LINKTYPE,
            INFO_CLK_CREATE_LINK,
            INFO_CLK_BUBBLE_RETRIEVE,
            INFO_CLK_PARSE_LMV,
            INFO_UNIT,
            FAILURE,
            DriveExecution,
        }

        private static AddInId s_addinId;
        private static ControlledApplication s_application;
        private static string s_sessionId = string.Empty;

        /// <summary>What was reported, oldest first.</summary>
        public static IList<string> Reports { get; } = new List<string>();

        public static void SetAddinId(AddInId id) => s_addinId = id;

        public static void SetControlledApplication(ControlledApplication application) => s_application = application;

        public static void SetSessionId(object sessionId) => s_sessionId = sessionId?.ToString() ?? string.Empty;

        public static void Report(Key key, string value)
        {
            var line = $"ADP {s_addinId?.GetGUID()} {s_sessionId} {key}={value}";
            Reports.Add(line);
            s_application?.WriteJournalComment(line, false);
        }

        public static void ReportUnit(string unit) => Report(Key.INFO_UNIT, unit);

        /// <summary>Reports the failure and throws it.</summary>
        public static void ReportFailureAndThrow(Exception exception)
        {
            Report(Key.FAILURE, exception.GetType().Name + ": " + exception.Message);
            throw exception;
        }

        /// <summary>Times a step from its creation to Report.</summary>
        public class Timer
        {
            private readonly Stopwatch m_watch = Stopwatch.StartNew();

            public void Report(Key key) => ADPWorker.Report(key, (m_watch.ElapsedMilliseconds / 1000d).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}

// Stand-in for the coordination-model change library: the log of its analytics (the trace, and this session's events).
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.LightboxDB.Analytics.GA;

namespace Autodesk.LightboxDB.Analytics.Logging
{
    public static class AnalyticsLogger
    {
        private static readonly List<AnalyticsEvent> s_entries = new List<AnalyticsEvent>();

        /// <summary>Stand-in plumbing: what was logged in this session.</summary>
        public static IReadOnlyList<AnalyticsEvent> Entries => s_entries;

        public static void Log(AnalyticsEvent entry)
        {
            s_entries.Add(entry);
            Trace.WriteLine("analytics: " + entry);
        }
    }
}

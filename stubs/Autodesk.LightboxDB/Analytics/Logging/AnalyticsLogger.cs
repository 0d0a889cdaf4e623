// Stand-in for the coordination-model change library: the log of its analytics (the trace, and this session's entries).
using System.Collections.Generic;
using System.Diagnostics;

namespace Autodesk.LightboxDB.Analytics.Logging
{
    public static class AnalyticsLogger
    {
        private static readonly List<string> s_entries = new List<string>();

        /// <summary>Stand-in plumbing: what was logged in this session.</summary>
        public static IReadOnlyList<string> Entries => s_entries;

        public static void Log(string entry)
        {
            s_entries.Add(entry);
            Trace.WriteLine("analytics: " + entry);
        }
    }
}

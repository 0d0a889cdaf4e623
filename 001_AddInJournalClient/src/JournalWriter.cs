using System;
using System.Collections.Generic;
using AddInJournalEngine;

namespace AddInJournalClient
{
    /// <summary>
    /// Class to help write Add-In journal events
    /// </summary>
    public class JournalWriter
    {
        /// <summary>
        /// Record the journal into event (journal, reportToAdp)
        /// </summary>
        public static void WriteAddInEvent(string journalFormat, bool reportToAdp, params object[] args)
        {
            // Combine together all info in one parameter, and due to inconsist parameters between ADP and Journaler.
            // It was passed to AddInJournalEngine twice.
            // Reusing it in an Array type.
            Array forAdp = Array.CreateInstance(typeof(object), 2);

            // args are formatted into journalFormat, so a literal brace in the format must be
            // written as {{ or }}.
            string journal = string.Format(journalFormat, args);
            forAdp.SetValue(journal, 0);
            forAdp.SetValue(reportToAdp, 1);

            AddInJournalWriter.WriteAddInEvent(forAdp);
        }

        /// <summary>
        /// Report data with the waypoint name as component name
        /// </summary>
        public static void ReportAdpData(string waypointName, Dictionary<string, string> data )
        {
            // Dictionary.Add throws if the caller's dictionary already has "component_name". The
            // caller's dictionary is also changed in place.
            data.Add("component_name", waypointName);
            AddInJournalWriter.ReportAdpData(data);
        }

        /// <summary>
        /// Record the journal into event (reportToAdp = false)
        /// </summary>
        public static void WriteComment(string journalFormat, params object[] args)
        {
            // A message passed with no args still goes through string.Format, so any brace in it
            // such as an exception text can throw FormatException.
            AddInJournalWriter.WriteComment(string.Format(journalFormat, args));
        }

        public static void WriteFYI(string journalFormat, params object[] args)
        {
            AddInJournalWriter.WriteFYI(string.Format(journalFormat, args));
        }

        public static void WriteError(string journalFormat, params object[] args)
        {
            AddInJournalWriter.WriteError(string.Format(journalFormat, args));
        }

        public static void WriteFatalError(string journalFormat, params object[] args)
        {
            AddInJournalWriter.WriteFatalError(string.Format(journalFormat, args));
        }

        /// <summary>
        /// Any failure while reporting is swallowed, so reporting can never break recording.
        /// </summary>
        internal static void ReportUIAddinEvent(Array data)
        {
            try
            {
                AddInJournalWriter.ReportUIAddinEvent(data);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// write an async journal event.
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="timeOutMilliseconds">the timeout for async call.</param>
        /// <param name="callback">the async journal event call back function</param>
        public static void WriteAsyncEvent(string eventName, Action callback, int timeOutMilliseconds = -1)
        {
            Array forAdp = Array.CreateInstance(typeof(object), 3);
            forAdp.SetValue(eventName, 0);
            forAdp.SetValue(callback, 1);
            forAdp.SetValue(timeOutMilliseconds, 2);

            AddInJournalWriter.WriteAsyncEvent(forAdp);
        }
    }
}

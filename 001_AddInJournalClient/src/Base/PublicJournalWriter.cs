/*
 * Exposes the static JournalWriter through the IJournalWriter contract so that MEF composition can
 * hand it to other parts. Every member passes its arguments unchanged to the JournalWriter method
 * of the same name. None of them adds logic, checks or state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using CompositionServices.Interfaces;

namespace AddInJournalClient.Base
{
    /// <summary>
    /// Exported as IJournalWriter with the Shared creation policy, so one container gives every
    /// importer the same instance. The class has no fields, so instances would not differ anyway.
    /// </summary>
    [Export(typeof(IJournalWriter))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PublicJournalWriter : IJournalWriter
    {
        public void ReportUIAddinEvent(Array data)
        {
            JournalWriter.ReportUIAddinEvent(data);
        }

        public void ReportAdpData(string waypointName, Dictionary<string, string> data)
        {
            JournalWriter.ReportAdpData(waypointName, data);
        }

        public void WriteAddInEvent(string journalFormat, bool reportToAdp, params object[] args)
        {
            JournalWriter.WriteAddInEvent(journalFormat, reportToAdp, args);
        }

        /// <summary>
        /// The default of -1 is passed on exactly as given. What a negative timeout means is
        /// decided inside JournalWriter.WriteAsyncEvent.
        /// </summary>
        public void WriteAsyncEvent(string eventName, Action callback, int timeOutMilliseconds = -1)
        {
            JournalWriter.WriteAsyncEvent(eventName, callback, timeOutMilliseconds);
        }

        public void WriteComment(string journalFormat, params object[] args)
        {
            JournalWriter.WriteComment(journalFormat, args);
        }

        public void WriteError(string journalFormat, params object[] args)
        {
            JournalWriter.WriteError(journalFormat, args);
        }

        public void WriteFatalError(string journalFormat, params object[] args)
        {
            JournalWriter.WriteFatalError(journalFormat, args);
        }

        public void WriteFYI(string journalFormat, params object[] args)
        {
            JournalWriter.WriteFYI(journalFormat, args);
        }
        }
    }

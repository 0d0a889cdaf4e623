// Stand-in for the host's composition services contracts: the journal writer that add-ins import.
using System;
using System.Collections.Generic;

namespace CompositionServices.Interfaces
{
    public interface IJournalWriter
    {
        void ReportUIAddinEvent(Array data);
        void ReportAdpData(string waypointName, Dictionary<string, string> data);
        void WriteAddInEvent(string journalFormat, bool reportToAdp, params object[] args);
        void WriteAsyncEvent(string eventName, Action callback, int timeOutMilliseconds = -1);
        void WriteComment(string journalFormat, params object[] args);
        void WriteError(string journalFormat, params object[] args);
        void WriteFatalError(string journalFormat, params object[] args);
        void WriteFYI(string journalFormat, params object[] args);
    }
}

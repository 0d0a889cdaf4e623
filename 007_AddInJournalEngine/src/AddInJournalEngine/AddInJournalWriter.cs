using global::System.Threading;
using global::System;
using global::System.Windows.Input;
using global::System.Runtime.CompilerServices;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Windows.Interop;

namespace AddInJournalEngine
{
    /// <summary>
    /// Writes add-in events, comments and reports into the host's journal, one line each.
    /// </summary>
    public class AddInJournalWriter
    {
        public AddInJournalWriter()
        {
        }

        /// <summary>
        /// data holds the journal line and whether it is also reported as usage data.
        /// </summary>
        public static void WriteAddInEvent(Array data)
        {
            Write("AddInEvent: " + (string)data.GetValue(0));
            if ((bool)data.GetValue(1))
            {
                Write("AdpData: AddInEvent=" + data.GetValue(0));
            }
        }

        public static void ReportAdpData(Dictionary<string, string> data)
        {
            Write("AdpData: " + string.Join(";", data.Select(pair => pair.Key + "=" + pair.Value)));
        }

        public static void WriteComment(string comment)
        {
            Write("' " + comment);
        }

        public static void WriteFYI(string message)
        {
            Write("FYI: " + message);
        }

        public static void WriteError(string message)
        {
            Write("Error: " + message);
        }

        public static void WriteFatalError(string message)
        {
            Write("FatalError: " + message);
        }

        /// <summary>
        /// data holds the six slots of a UI event: kind, window class, window name, control class, control id and call.
        /// </summary>
        public static void ReportUIAddinEvent(Array data)
        {
            Write("UIAddinEvent: " + string.Join("|", data.Cast<object>()));
        }

        /// <summary>
        /// data holds the event name, the callback and the timeout; the event is journaled, then the callback runs.
        /// </summary>
        public static void WriteAsyncEvent(Array data)
        {
            Write("AsyncEvent: " + data.GetValue(0) + "," + data.GetValue(2));
            ((Action)data.GetValue(1))?.Invoke();
        }

        private static void Write(string line)
        {
            // A line break inside the text would start a new journal line.
            Autodesk.Revit.ApplicationServices.Journal.Write(line.Replace("\r", "").Replace("\n", " "));
        }
    }
}

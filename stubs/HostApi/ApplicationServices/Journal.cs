// Stand-in for the host's API: the host's journal, the text file where the host records what a session did.
using System;
using System.IO;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>Stand-in plumbing: the host's journal file, which the host's journaling engine writes to, and the folder of the journal being played back.</summary>
    public static class Journal
    {
        private static readonly object s_lock = new object();

        /// <summary>The file this session records to; the start sets it with --journal.</summary>
        public static string FilePath { get; set; } = Path.Combine(Path.GetTempPath(), "host-journal.txt");

        /// <summary>The folder of the journal being played back: files that a journal names by a relative path are found there.</summary>
        public static string PlaybackFolder { get; set; }

        public static void Write(string line)
        {
            lock (s_lock)
            {
                File.AppendAllText(FilePath, line + Environment.NewLine);
            }
        }
    }
}

// Stand-in for the host program: its journal playback. The host reads a journal line by line and hands each
// add-in event to the add-in journaling client, which replays it in the add-in's window.
using System;
using System.IO;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;

namespace Host
{
    public static class JournalPlayback
    {
        private const string AddInEvent = "AddInEvent: ";
        private const string RibbonEvent = "RibbonEvent: ";

        /// <summary>Starts add-in journaling, as the host does when it loads its journaling engine; from then on each dialog an add-in shows is recorded.</summary>
        public static Type Start(string addInsFolder, TextWriter output)
        {
            var manager = Assembly.LoadFrom(Path.Combine(addInsFolder, "AddInJournalClient.dll")).GetType("AddInJournalClient.JournalManager", true);
            try
            {
                manager.GetMethod("Initialize").Invoke(null, null);
            }
            catch (Exception e)
            {
                output.WriteLine($"journal: add-in journaling did not start fully: {(e.InnerException ?? e).Message}");
            }
            FormsDialogs.Recorder = handle => manager.GetMethod("RecordWindowJournal").Invoke(null, new object[] { handle });
            return manager;
        }

        /// <summary>Plays a journal back: each add-in event goes to the client; files it names by a relative path are found beside it.</summary>
        public static int Play(string path, string addInsFolder, TextWriter output)
        {
            var manager = Start(addInsFolder, output);
            Journal.PlaybackFolder = Path.GetDirectoryName(Path.GetFullPath(path));
            var count = 0;
            try
            {
                foreach (var line in File.ReadAllLines(path))
                {
                    if (line.StartsWith(AddInEvent))
                    {
                        manager.GetMethod("PlaybackAddInEvent").Invoke(null, new object[] { line.Substring(AddInEvent.Length) });
                        count++;
                    }
                    // An add-in's ribbon event goes back to the handler it registered with the UI framework.
                    else if (line.StartsWith(RibbonEvent) && UIFramework.JournalRibbonEvent.PlayBack(line.Substring(RibbonEvent.Length)))
                    {
                        count++;
                    }
                }
            }
            finally
            {
                Journal.PlaybackFolder = null;
            }
            output.WriteLine($"journal: played back {count} add-in events from {path} into {Journal.FilePath}");
            return count;
        }
    }
}

// Stand-in for the host's API: facts about the host session that browser-based windows ask for.
namespace Autodesk.Revit.UI
{
    public static class BrowserUtility
    {
        /// <summary>Whether the host is playing a journal back (then windows close at once).</summary>
        public static bool IsJournalReplaying() => Autodesk.Revit.ApplicationServices.Journal.PlaybackFolder != null;
    }
}

// Stand-in for the host's UI framework services: the journal service, which writes comments into the host's journal.
namespace UIFrameworkServices
{
    public static class JournalService
    {
        public static void outputComment(string comment) => Autodesk.Revit.ApplicationServices.Journal.Write("' " + comment);

        /// <summary>Journals a ribbon event of an add-in, which a playback of the journal hands back to its handler.</summary>
        public static void journalRibbonEvent(string text) => Autodesk.Revit.ApplicationServices.Journal.Write("RibbonEvent: " + text);

        /// <summary>True while the host plays a journal back.</summary>
        public static bool filePlaying() => Autodesk.Revit.ApplicationServices.Journal.PlaybackFolder != null;
    }
}

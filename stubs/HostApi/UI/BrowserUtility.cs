// Stand-in for the host's API: facts about the host session that browser-based windows ask for.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public static class BrowserUtility
    {
        /// <summary>Whether the host is playing a journal back (then windows close at once).</summary>
        public static bool IsJournalReplaying() => Autodesk.Revit.ApplicationServices.Journal.PlaybackFolder != null;

        /// <summary>Whether the user is editing a sketch in the document.</summary>
        public static bool IsInSketchMode(Document doc) => SketchModeDocuments.Contains(doc);

        /// <summary>Stand-in plumbing: the documents in which a sketch is being edited.</summary>
        public static HashSet<Document> SketchModeDocuments { get; } = new HashSet<Document>();
    }
}

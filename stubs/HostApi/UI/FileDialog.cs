// Stand-in for the host's API: the host's file selection dialog. Nobody is there to browse: it prints what it
// shows and answers with the file the run chose beforehand (the host's PICK_FILE job), else it is cancelled.
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public abstract class FileDialog : IDisposable
    {
        private ModelPath m_selected;

        protected FileDialog(string filter, string initialFolder)
        {
            Filter = filter;
            InitialFolder = initialFolder ?? string.Empty;
        }

        public string Filter { get; }
        public string InitialFolder { get; }
        public string Title { get; set; }
        public string HelpTopic { get; set; }

        /// <summary>Stand-in plumbing: the file the user picks in the next dialog shown; null cancels it.</summary>
        public static string ChosenFile { get; set; }

        /// <summary>Confirmed with the chosen file when the filter takes its extension; a file of another kind fails.</summary>
        public ItemSelectionDialogResult Show()
        {
            var chosen = ChosenFile;
            ChosenFile = null;
            var patterns = Filter.Split('|').Where((part, index) => index % 2 == 1).SelectMany(p => p.Split(';')).ToList();
            var result = chosen == null ? ItemSelectionDialogResult.Canceled
                : patterns.Count == 0 || patterns.Any(p => p == "*.*" || chosen.EndsWith(p.TrimStart('*'), StringComparison.OrdinalIgnoreCase))
                    ? ItemSelectionDialogResult.Confirmed : ItemSelectionDialogResult.Failed;
            m_selected = result == ItemSelectionDialogResult.Confirmed ? new ModelPath(Path.GetFullPath(chosen)) : null;
            Console.WriteLine($"[{GetType().Name}] {Filter} in '{InitialFolder}' -> {result}{(m_selected == null ? "" : ": " + m_selected.UserVisiblePath)}");
            return result;
        }

        public ModelPath GetSelectedModelPath() => m_selected;

        public void Dispose() { }
    }
}

// Stand-in for the host's API: the arguments of a binding's Executed.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Events
{
    public class ExecutedEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
        public ExecutedEventArgs(RevitCommandId commandId, Document document)
        {
            CommandId = commandId;
            ActiveDocument = document;
        }

        public RevitCommandId CommandId { get; }
        public Document ActiveDocument { get; }

        /// <summary>
        /// Always empty here, and SetJournalData discards what it gets, unlike Revit, which writes
        /// the data to its journal.
        /// </summary>
        public IDictionary<string, string> GetJournalData() => new Dictionary<string, string>();

        public void SetJournalData(IDictionary<string, string> data) { }
    }
}

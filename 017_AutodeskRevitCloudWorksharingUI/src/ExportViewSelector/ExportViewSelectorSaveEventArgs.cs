using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.ComponentModel;

namespace Autodesk.Revit.CloudWorksharing.UI.ExportViewSelector
{
    /// <summary>
    /// Event arguments for the save operation on the Export View Selector Dialog.
    /// </summary>
    public class ExportViewSelectorSaveEventArgs : HandledEventArgs
    {
        /// <summary>
        /// ExportViewSelectorSaveEvent constructor.
        /// </summary>
        /// <param name="document">The originating document.</param>
        /// <param name="data">The data for the views.</param>
        /// <param name="needUpgrade">True if this needs an upgrade for it's data, false otherwise.</param>
        public ExportViewSelectorSaveEventArgs(Document document, IList<ExportViewSetData> data, bool needUpgrade)
        {
            // Data keeps the caller's list by reference, so a handler that edits its items edits
            // the sender's list. NeedUpgrade can still be set after construction, and Handled is
            // inherited so a handler can mark the save as done.
            Document = document;
            Data = data;
            NeedUpgrade = needUpgrade;
        }

        /// <summary>
        /// The document.
        /// </summary>
        public Document Document { get; private set; }

        /// <summary>
        /// True if this data needs something to upgrade it.
        /// </summary>
        public bool NeedUpgrade { get; set; }

        /// <summary>
        /// The list of ViewSets.
        /// </summary>
        public IList<ExportViewSetData> Data { get; }
    }
}

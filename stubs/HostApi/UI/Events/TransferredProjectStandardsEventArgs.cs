// Stand-in for the host's API: raised after the user chose what to transfer; an add-in copies the items of its own that were chosen.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Events
{
    public class TransferredProjectStandardsEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
        private readonly IDictionary<Guid, string> m_selectedItems;

        public TransferredProjectStandardsEventArgs(Document sourceDocument, Document targetDocument, IDictionary<Guid, string> selectedItems)
        {
            SourceDocument = sourceDocument;
            TargetDocument = targetDocument;
            m_selectedItems = selectedItems;
        }

        public Document SourceDocument { get; }
        public Document TargetDocument { get; }

        public IDictionary<Guid, string> GetSelectedExternalItems() => m_selectedItems;
    }
}

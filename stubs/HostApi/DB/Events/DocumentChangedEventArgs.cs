// Stand-in for the host's API: raised after a transaction commits, with what it added, changed and deleted.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentChangedEventArgs : RevitAPIEventArgs
    {
        private readonly Document m_document;
        private readonly ICollection<ElementId> m_added;
        private readonly ICollection<ElementId> m_modified;
        private readonly ICollection<ElementId> m_deleted;
        private readonly string m_transactionName;

        public DocumentChangedEventArgs(Document document, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted, string transactionName)
        {
            m_document = document;
            m_added = added;
            m_modified = modified;
            m_deleted = deleted;
            m_transactionName = transactionName;
        }

        public Document GetDocument() => m_document;
        public ICollection<ElementId> GetAddedElementIds() => m_added;
        public ICollection<ElementId> GetModifiedElementIds() => m_modified;
        public ICollection<ElementId> GetDeletedElementIds() => m_deleted;
        /// <summary>
        /// Always a list of one name here, whereas the host can list several names when one change
        /// spans several transactions.
        /// </summary>
        public IList<string> GetTransactionNames() => new List<string> { m_transactionName };
        public UndoOperation Operation { get; set; } = UndoOperation.TransactionCommitted;
    }
}

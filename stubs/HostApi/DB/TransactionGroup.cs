// Stand-in for the host's API: transactions grouped so that their changes are kept, or undone, together.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Snapshots the document at Start; Assimilate here is plain Commit, unlike Revit, where Commit
    /// keeps each transaction a separate undo step and Assimilate merges them into one.
    /// </summary>
    public class TransactionGroup : IDisposable
    {
        private readonly Document m_document;
        private Dictionary<long, Element> m_snapshot;

        public TransactionGroup(Document document, string name)
        {
            m_document = document;
            Name = name;
        }

        public string Name { get; }

        public TransactionStatus Start()
        {
            if (m_document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction group can't start inside an open transaction.");
            }
            m_snapshot = m_document.TakeSnapshot();
            return TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            m_snapshot = m_snapshot ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction group has not been started.");
            m_snapshot = null;
            return TransactionStatus.Committed;
        }

        /// <summary>Keeps the changes of the group's transactions as one.</summary>
        public TransactionStatus Assimilate() => Commit();

        /// <summary>Undoes every transaction committed since the group started.</summary>
        public TransactionStatus RollBack()
        {
            m_document.PutBack(m_snapshot ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction group has not been started."));
            m_snapshot = null;
            return TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (m_snapshot != null)
            {
                RollBack();
            }
        }
    }
}

// Stand-in for the host's API: a part of an open transaction that can be rolled back on its own.
using System;

namespace Autodesk.Revit.DB
{
    public class SubTransaction : IDisposable
    {
        private readonly Document m_document;
        private System.Collections.Generic.Dictionary<long, Element> m_snapshot;

        public SubTransaction(Document document)
        {
            m_document = document;
        }

        public TransactionStatus Start()
        {
            if (!m_document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A sub-transaction can only start inside an open transaction.");
            }
            m_snapshot = m_document.TakeSnapshot();
            return TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            m_snapshot = m_snapshot ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The sub-transaction has not been started.");
            m_snapshot = null;
            return TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            m_document.PutBack(m_snapshot ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The sub-transaction has not been started."));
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

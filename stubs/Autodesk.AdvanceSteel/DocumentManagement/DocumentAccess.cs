// Stand-in for the steel modelling library: access to a steel document for the length of a change; its document is current meanwhile, and its changes can be thrown away.
using System;

namespace Autodesk.AdvanceSteel.DocumentManagement
{
    public class DocumentAccess : IDisposable
    {
        private readonly Document m_previous;
        private readonly Document m_document;
        private readonly byte[] m_before;

        public DocumentAccess(Document document, bool readOnly) : this(document, readOnly, false) { }

        public DocumentAccess(Document document, bool readOnly, bool noUndo)
        {
            m_previous = DocumentManager.GetCurrentDocument();
            m_document = document;
            DocumentManager.SetCurrentDocument(document);
            if (!readOnly && document?.CurrentCADDatabase != null)
                m_before = document.CurrentCADDatabase.Snapshot();
        }

        public void Commit() { }

        /// <summary>Puts the document's database back as it stood when the access began.</summary>
        public void DiscardAllChanges()
        {
            if (m_before != null)
                m_document.CurrentCADDatabase.Restore(m_before);
        }

        public void Dispose() => DocumentManager.SetCurrentDocument(m_previous);
    }
}

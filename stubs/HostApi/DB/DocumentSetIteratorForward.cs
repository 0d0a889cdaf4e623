// Stand-in for the host's API: walks a set of documents from the first.
using System;
using System.Collections;

namespace Autodesk.Revit.DB
{
    public class DocumentSetIteratorForward : IEnumerator, IDisposable
    {
        private readonly IEnumerator m_documents;

        public DocumentSetIteratorForward(DocumentSet documents)
        {
            m_documents = documents.GetEnumerator();
        }

        public object Current => m_documents.Current;

        public bool MoveNext() => m_documents.MoveNext();

        public void Reset() => m_documents.Reset();

        public void Dispose() { }
    }
}

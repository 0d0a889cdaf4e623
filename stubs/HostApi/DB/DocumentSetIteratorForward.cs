// Stand-in for the host's API: walks a set of documents from the first.
using System;
using System.Collections;

namespace Autodesk.Revit.DB
{
    public class DocumentSetIteratorForward : DocumentSetIterator
    {
        private readonly IEnumerator m_documents;

        public DocumentSetIteratorForward(DocumentSet documents)
        {
            m_documents = documents.GetEnumerator();
        }

        public override object Current => m_documents.Current;

        public override bool MoveNext() => m_documents.MoveNext();

        public override void Reset() => m_documents.Reset();

        public override void Dispose() { }
    }
}

// Stand-in for the host's API: a set of documents.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Unlike Revit's, no Insert; filled only at construction.
    /// </summary>
    public class DocumentSet : IEnumerable
    {
        private readonly List<Document> m_documents;

        public DocumentSet(IEnumerable<Document> documents)
        {
            m_documents = new List<Document>(documents);
        }

        public int Size => m_documents.Count;
        public bool IsEmpty => m_documents.Count == 0;

        public IEnumerator GetEnumerator() => m_documents.GetEnumerator();
    }
}

// Stand-in for the host's API: an iterator over a set of documents.
using System;
using System.Collections;

namespace Autodesk.Revit.DB
{
    public abstract class DocumentSetIterator : IEnumerator, IDisposable
    {
        public abstract object Current { get; }
        public abstract bool MoveNext();
        public abstract void Reset();
        public abstract void Dispose();
    }
}

// Stand-in for the host's API: walks the curves of a curve loop.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class CurveLoopIterator : IEnumerator<Curve>
    {
        private readonly IEnumerator<Curve> m_inner;

        internal CurveLoopIterator(List<Curve> curves)
        {
            m_inner = curves.GetEnumerator();
        }

        public Curve Current => m_inner.Current;
        object IEnumerator.Current => Current;
        public bool MoveNext() => m_inner.MoveNext();
        public void Reset() => m_inner.Reset();
        public void Dispose() => m_inner.Dispose();
    }
}

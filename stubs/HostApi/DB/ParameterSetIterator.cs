// Stand-in for the host's API: walks a set of parameters.
using System.Collections;

namespace Autodesk.Revit.DB
{
    public class ParameterSetIterator : IEnumerator
    {
        private readonly IEnumerator m_enumerator;

        public ParameterSetIterator(IEnumerator enumerator)
        {
            m_enumerator = enumerator;
        }

        public object Current => m_enumerator.Current;
        public bool MoveNext() => m_enumerator.MoveNext();
        public void Reset() => m_enumerator.Reset();
    }
}

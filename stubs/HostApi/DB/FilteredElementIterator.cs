// Stand-in for the host's API: steps through the elements that a collector collected.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FilteredElementIterator
    {
        private readonly IEnumerator<Element> m_elements;

        internal FilteredElementIterator(IEnumerator<Element> elements)
        {
            m_elements = elements;
        }

        public Element Current => m_elements.Current;

        public bool MoveNext() => m_elements.MoveNext();

        public void Reset() => m_elements.Reset();
    }
}

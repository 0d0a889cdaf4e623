// Stand-in for the host's API: a set of elements.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ElementSet : IEnumerable
    {
        private readonly List<Element> m_elements = new List<Element>();

        public int Size => m_elements.Count;
        public bool IsEmpty => m_elements.Count == 0;

        public bool Insert(Element element)
        {
            if (m_elements.Contains(element))
            {
                return false;
            }
            m_elements.Add(element);
            return true;
        }

        public bool Contains(Element element) => m_elements.Contains(element);

        public void Clear() => m_elements.Clear();

        public IEnumerator GetEnumerator() => m_elements.GetEnumerator();
    }
}

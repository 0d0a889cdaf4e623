// Stand-in for the host's API: a set of views (each view once, in the order inserted).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ViewSet : IEnumerable
    {
        private readonly List<View> m_views = new List<View>();

        public int Size => m_views.Count;
        public bool IsEmpty => m_views.Count == 0;

        public bool Insert(View view)
        {
            if (view == null || m_views.Contains(view))
            {
                return false;
            }
            m_views.Add(view);
            return true;
        }

        public bool Contains(View view) => m_views.Contains(view);

        public void Clear() => m_views.Clear();

        public ViewSetIterator ForwardIterator() => new ViewSetIterator(m_views);

        public IEnumerator GetEnumerator() => m_views.GetEnumerator();
    }
}

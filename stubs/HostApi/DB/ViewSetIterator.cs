// Stand-in for the host's API: walks the views of a view set forward.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ViewSetIterator
    {
        private readonly IList<View> m_views;
        private int m_index = -1;

        internal ViewSetIterator(IList<View> views)
        {
            m_views = views;
        }

        public object Current => m_index >= 0 && m_index < m_views.Count ? m_views[m_index] : null;

        public bool MoveNext() => ++m_index < m_views.Count;

        public void Reset() => m_index = -1;
    }
}

// Stand-in for the host's API: walks a map of categories.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class CategoryNameMapIterator
    {
        private readonly IEnumerator<Category> m_categories;

        internal CategoryNameMapIterator(IEnumerator<Category> categories)
        {
            m_categories = categories;
        }

        public bool MoveNext() => m_categories.MoveNext();
        public object Current => m_categories.Current;
    }
}

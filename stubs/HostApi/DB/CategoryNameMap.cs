// Stand-in for the host's API: the subcategories of a category, by name.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class CategoryNameMap : IEnumerable
    {
        private readonly SortedDictionary<string, Category> m_categories = new SortedDictionary<string, Category>();

        public int Size => m_categories.Count;

        public IEnumerator ForwardIterator() => m_categories.Values.GetEnumerator();

        public IEnumerator GetEnumerator() => ForwardIterator();

        internal void Insert(string name, Category category) => m_categories[name] = category;
    }
}

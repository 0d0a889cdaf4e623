// Stand-in for the host's API: a set of categories.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Keeps categories in insertion order; Insert refuses one whose BuiltInCategory is already
    /// held.
    /// </summary>
    public class CategorySet : IEnumerable<Category>
    {
        private readonly List<Category> m_categories = new List<Category>();

        public bool Insert(Category category)
        {
            if (Contains(category)) return false;
            m_categories.Add(category);
            return true;
        }

        public bool Contains(Category category) => m_categories.Any(c => c.BuiltInCategory == category.BuiltInCategory);
        public int Size => m_categories.Count;
        public IEnumerator<Category> GetEnumerator() => m_categories.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

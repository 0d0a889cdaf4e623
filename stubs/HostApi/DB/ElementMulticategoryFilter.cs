// Stand-in for the host's API: passes the elements of any of the given categories.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementMulticategoryFilter : ElementFilter
    {
        private readonly HashSet<long> m_categories;

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories)
        {
            m_categories = new HashSet<long>(categories.Select(c => (long)c));
        }

        public override bool PassesFilter(Element element) => element?.Category != null && m_categories.Contains(element.Category.Id.Value);
    }
}

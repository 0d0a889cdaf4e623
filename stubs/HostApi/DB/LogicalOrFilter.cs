// Stand-in for the host's API: passes the elements that any of its filters passes.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> m_filters;

        public LogicalOrFilter(IList<ElementFilter> filters)
        {
            m_filters = filters.ToList();
        }

        public override bool PassesFilter(Element element) => m_filters.Any(filter => filter.PassesFilter(element));
    }
}

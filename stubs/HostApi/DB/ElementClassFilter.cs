// Stand-in for the host's API: passes the elements of one class (or a class derived from it).
using System;

namespace Autodesk.Revit.DB
{
    public class ElementClassFilter : ElementFilter
    {
        private readonly Type m_type;

        public ElementClassFilter(Type type)
        {
            m_type = type;
        }

        public override bool PassesFilter(Element element) => element != null && m_type.IsInstanceOfType(element);
    }
}

// Stand-in for the host's API: passes the elements of one category.
namespace Autodesk.Revit.DB
{
    public class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory m_category;

        public ElementCategoryFilter(BuiltInCategory category)
        {
            m_category = category;
        }

        public override bool PassesFilter(Element element) => element.Category != null && element.Category.BuiltInCategory == m_category;
    }
}

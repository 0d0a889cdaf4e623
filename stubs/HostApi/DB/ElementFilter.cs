// Stand-in for the host's API: a rule that an element passes or not.
namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }
}

// Stand-in for the host's API: a type of elements (an element's type is the one its parameter TypeId names).
namespace Autodesk.Revit.DB
{
    public class ElementType : Element
    {
        public ElementType(Document document) : base(document)
        {
        }
    }
}

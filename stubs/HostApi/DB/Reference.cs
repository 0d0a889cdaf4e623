// Stand-in for the host's API: a reference to an element (or a part of it).
namespace Autodesk.Revit.DB
{
    public class Reference
    {
        public Reference(Element element)
        {
            ElementId = element.Id;
        }

        public ElementId ElementId { get; }
        public ElementId LinkedElementId { get; } = ElementId.InvalidElementId;
        public ElementReferenceType ElementReferenceType { get; } = ElementReferenceType.REFERENCE_TYPE_NONE;
    }
}

// Stand-in for the host's API: a reference to an element (or a part of it).
namespace Autodesk.Revit.DB
{
    public class Reference
    {
        public Reference(Element element)
        {
            ElementId = element.Id;
        }

        /// <summary>Stand-in plumbing: a reference to one face of the element's geometry, or to one object (by its key) of an outside data instance.</summary>
        public Reference(Element element, int faceIndex) : this(element)
        {
            FaceIndex = faceIndex;
        }

        /// <summary>Stand-in plumbing: the face's index in the element's geometry; -1 for the element itself.</summary>
        public int FaceIndex { get; } = -1;

        public bool EqualTo(Reference other) => other != null && ElementId == other.ElementId && FaceIndex == other.FaceIndex;

        public ElementId ElementId { get; }
        public ElementId LinkedElementId { get; } = ElementId.InvalidElementId;
        public ElementReferenceType ElementReferenceType { get; } = ElementReferenceType.REFERENCE_TYPE_NONE;
    }
}

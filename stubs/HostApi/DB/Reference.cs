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

        public bool EqualTo(Reference other) => other != null && ElementId == other.ElementId && FaceIndex == other.FaceIndex && LinkedElementId == other.LinkedElementId;

        private Reference(ElementId instanceId, ElementId linkedElementId)
        {
            ElementId = instanceId;
            LinkedElementId = linkedElementId;
            ElementReferenceType = ElementReferenceType.REFERENCE_TYPE_LINKED_ELEMENT;
        }

        /// <summary>This reference (to an element of a linked model) as the host document sees it: the link instance, and the element in its model.</summary>
        public Reference CreateLinkReference(RevitLinkInstance instance) => new Reference(instance.Id, ElementId);

        public ElementId ElementId { get; }
        public ElementId LinkedElementId { get; } = ElementId.InvalidElementId;
        public ElementReferenceType ElementReferenceType { get; } = ElementReferenceType.REFERENCE_TYPE_NONE;
    }
}

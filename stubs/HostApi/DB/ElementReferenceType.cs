// Stand-in for the host's API: what part of an element a reference points at.
namespace Autodesk.Revit.DB
{
    public enum ElementReferenceType
    {
        REFERENCE_TYPE_NONE,
        REFERENCE_TYPE_LINEAR,
        REFERENCE_TYPE_SURFACE,
        REFERENCE_TYPE_SUBELEMENT,
        REFERENCE_TYPE_LINKED_ELEMENT,
    }
}

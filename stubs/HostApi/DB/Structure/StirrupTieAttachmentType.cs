// Stand-in for the host's API: which face of a stirrup its cover is measured to.
namespace Autodesk.Revit.DB.Structure
{
    public enum StirrupTieAttachmentType
    {
        InteriorFace,
        ExteriorFace,
    }
}

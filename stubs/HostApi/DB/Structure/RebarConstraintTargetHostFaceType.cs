// Stand-in for the host's API: which face of the host a constraint holds a handle to.
namespace Autodesk.Revit.DB.Structure
{
    public enum RebarConstraintTargetHostFaceType
    {
        FaceWithTagId,
        Top,
        Bottom,
    }
}

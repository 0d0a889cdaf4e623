// Stand-in for the host's API: how a bending detail draws 3D bar shapes.
namespace Autodesk.Revit.DB.Structure
{
    public enum BendingDetailFor3DShapesOptions
    {
        Isometric,
        Plan,
    }
}

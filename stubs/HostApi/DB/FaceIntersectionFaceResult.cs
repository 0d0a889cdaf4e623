// Stand-in for the host's API: whether two faces meet.
namespace Autodesk.Revit.DB
{
    public enum FaceIntersectionFaceResult
    {
        NonIntersecting,
        Intersecting,
    }
}

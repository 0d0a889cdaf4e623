// Stand-in for the host's API: how making a file from a central model ended.
namespace Autodesk.Revit.DB
{
    public enum RelatedFileResult
    {
        Success,
        Failure,
    }
}

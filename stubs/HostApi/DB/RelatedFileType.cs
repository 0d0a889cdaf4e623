// Stand-in for the host's API: the kind of file made from a central model.
namespace Autodesk.Revit.DB
{
    public enum RelatedFileType
    {
        RevitFile,
        Model,
    }
}

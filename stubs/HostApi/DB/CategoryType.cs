// Stand-in for the host's API: the kind of a category.
namespace Autodesk.Revit.DB
{
    public enum CategoryType
    {
        Invalid,
        Model,
        Annotation,
        Internal,
        AnalyticalModel,
    }
}

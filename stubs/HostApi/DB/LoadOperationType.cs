// Stand-in for the host's API: whether the host loads a resource by itself (opening a model) or because the user asked.
namespace Autodesk.Revit.DB
{
    public enum LoadOperationType
    {
        Automatic,
        Explicit,
    }
}

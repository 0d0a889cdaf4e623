// Stand-in for the host's API: which values parsing accepts.
namespace Autodesk.Revit.DB
{
    public enum AllowedValues
    {
        All,
        Positive,
    }
}

// Stand-in for the host's API: the boolean operations on solids.
namespace Autodesk.Revit.DB
{
    public enum BooleanOperationsType
    {
        Union,
        Difference,
        Intersect,
    }
}

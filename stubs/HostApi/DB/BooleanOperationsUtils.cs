// Stand-in for the host's API: boolean operations on solids. The host's solid modeller is not rebuilt: the operation fails as
// the host's does when it cannot compute the result, and callers take their other path.
namespace Autodesk.Revit.DB
{
    public static class BooleanOperationsUtils
    {
        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType booleanType) =>
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("The boolean operation failed.");
    }
}

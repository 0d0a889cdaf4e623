// Stand-in for the host's API: whether a cable type's conductors share one core or each has its own.
namespace Autodesk.Revit.DB.Electrical
{
    public enum CoreType { SingleCore, MultiCore }
}

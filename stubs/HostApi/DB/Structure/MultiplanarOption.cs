// Stand-in for the host's API: which curves of a multiplanar bar to take.
namespace Autodesk.Revit.DB.Structure
{
    public enum MultiplanarOption
    {
        IncludeOnlyPlanarCurves,
        IncludeAllMultiplanarCurves,
    }
}

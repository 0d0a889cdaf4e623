// Stand-in for the host's API: the part of another rebar set that a constraint holds a handle to.
namespace Autodesk.Revit.DB.Structure
{
    public enum TargetRebarConstraintType
    {
        RebarPlane,
        OutOfPlaneExtent,
        ClearBarSpacing,
        BarBend,
        HookBend,
        Edge,
    }
}

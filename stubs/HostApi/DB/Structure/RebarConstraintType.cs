// Stand-in for the host's API: what a rebar constraint holds a handle to.
namespace Autodesk.Revit.DB.Structure
{
    public enum RebarConstraintType
    {
        FixedDistanceToHostFace,
        ToCover,
        ToOtherRebar,
    }
}

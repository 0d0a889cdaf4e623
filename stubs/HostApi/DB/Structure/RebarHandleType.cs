// Stand-in for the host's API: the handles of a rebar set that constraints hold.
namespace Autodesk.Revit.DB.Structure
{
    public enum RebarHandleType
    {
        RebarPlane,
        OutOfPlaneExtent,
        StartOfBar,
        EndOfBar,
        Edge,
    }
}

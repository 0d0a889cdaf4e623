// Stand-in for the host's API: the tolerances of the host's physical-to-analytical automation.
namespace Autodesk.Revit.DB.Structure
{
    public enum ToleranceType { InPlaneMeshTolerance, ColumnWallMatchingDistance, FloorElementMatchingDistance, BeamMatchingDistance }
}

// Stand-in for the host's API: where the splice line of a splice stands between the two bars.
namespace Autodesk.Revit.DB.Structure
{
    public enum RebarSplicePosition
    {
        Lower,
        Middle,
        Upper,
    }
}
